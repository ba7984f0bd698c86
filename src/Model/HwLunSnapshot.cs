/*
 * Snapshot of a LUN built from the raw string values of a storage reply. Creation time text is
 * parsed as a double and turned into a DateTime by DateTimeUtil.ConvertDoubleToDateTime. Health
 * code "1" maps to Normal and any other non-null code maps to Faulty. Running codes 0, 43, 44, 45
 * and 53 map to their HwRunningStatus values. A null or unmatched code leaves the property at its
 * enum default.
 */
using System;

using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public sealed class HwLunSnapshot : IStorageSnapshot, IStorageLUNSnapshot
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreationTimeUtc { get; set; }

        public string VolumeId { get; set; }
        public HwHealthStatus HealthStatus { get; set; }
        public HwRunningStatus RunningStatus { get; set; }
        public string HostLunId { get; set; }

        public bool EXPOSEDTOINITIATOR { get; set; }
        public string SCSIUniqueId { get; set; }
        public string LunId { get; set; }
        public string SnapshotId { get; set; }

        /// <summary>
        /// Leaves every property at its default; CreationTimeUtc is default(DateTime), the minimum
        /// DateTime value.
        /// </summary>
        public HwLunSnapshot()
        {

        }

        public HwLunSnapshot(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public HwLunSnapshot(string name, string id, string creationTimeUtc, string healthStatus, string runningStatus)
        {
            Name = name;
            Id = id;
            // double.Parse uses the current culture and throws on null or non-numeric text, so
            // that text must always be supplied.
            CreationTimeUtc = DateTimeUtil.ConvertDoubleToDateTime(double.Parse(creationTimeUtc));

            // Any non-null value other than "1", including an empty string, counts as Faulty.
            if (healthStatus != null)
            {
                if (healthStatus.Equals("1"))
                {
                    HealthStatus = HwHealthStatus.Normal;
                }
                else
                {
                    HealthStatus = HwHealthStatus.Faulty;
                }
            }

            if (runningStatus != null)
            {
                // string.Equals compares ordinally, so "43" matches but " 43" or "043" does not.
                // Example: "44" gives RollingBack, while "27" matches no branch and RunningStatus
                // keeps its default.
                if (runningStatus.Equals("0"))
                {
                    RunningStatus = HwRunningStatus.Unknown;
                }
                else if (runningStatus.Equals("43"))
                {
                    RunningStatus = HwRunningStatus.Activated;
                }
                else if (runningStatus.Equals("44"))
                {
                    RunningStatus = HwRunningStatus.RollingBack;
                }
                else if (runningStatus.Equals("45"))
                {
                    RunningStatus = HwRunningStatus.Unactivated;
                }
                else if (runningStatus.Equals("53"))
                {
                    RunningStatus = HwRunningStatus.Initializing;
                }
            }
        }

        /// <summary>
        /// Applies the same conversions as the five-argument constructor and also stores the
        /// description and volume id. HostLunId, EXPOSEDTOINITIATOR, SCSIUniqueId, LunId and
        /// SnapshotId are left for the caller to set.
        /// </summary>
        public HwLunSnapshot(string name, string id, string description, string creationTimeUtc, string volumeId, string healthStatus, string runningStatus)
        {
            Name = name;
            Id = id;
            Description = description;
            CreationTimeUtc = DateTimeUtil.ConvertDoubleToDateTime(double.Parse(creationTimeUtc));
            VolumeId = volumeId;

            if (healthStatus != null)
            {
                if (healthStatus.Equals("1"))
                {
                    HealthStatus = HwHealthStatus.Normal;
                }
                else
                {
                    HealthStatus = HwHealthStatus.Faulty;
                }
            }

            if (runningStatus != null)
            {
                if (runningStatus.Equals("0"))
                {
                    RunningStatus = HwRunningStatus.Unknown;
                }
                else if (runningStatus.Equals("43"))
                {
                    RunningStatus = HwRunningStatus.Activated;
                }
                else if (runningStatus.Equals("44"))
                {
                    RunningStatus = HwRunningStatus.RollingBack;
                }
                else if (runningStatus.Equals("45"))
                {
                    RunningStatus = HwRunningStatus.Unactivated;
                }
                else if (runningStatus.Equals("53"))
                {
                    RunningStatus = HwRunningStatus.Initializing;
                }
            }
        }


    }
}
