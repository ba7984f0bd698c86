/*
 * Storage volume record with two ways to build it. The short constructor sets only name, id and
 * type. The full one turns raw string codes into enums: allocation "0" gives Thick and any other
 * non-null value gives Thin. Health "1" gives Normal and any other non-null value gives Faulty.
 * Running "27", "28" and "53" give Online, Offline and Initializing. Null or unmatched codes leave
 * the enum defaults, and neither constructor sets vStoreId.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using System;
using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public sealed class HwVolume : IStorageVolume
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public ulong Size { get; set; }
        public HwVolumeType VolumeType { get; set; }
        public string LogicalServerId { get; set; }
        public HwAllocType AllocType { get; set; }
        public string ParentId { get; set; }
        public HwHealthStatus HealthStatus { get; set; }
        public HwRunningStatus RunningStatus { get; set; }
        public string Wwn { get; set; }
        public string vStoreId { get; set; }

        /**
         * Constructor with only the essential params
         */

        public HwVolume(string name, string id, HwVolumeType volType)
        {
            // Size stays 0, and the status, allocation, parent and WWN properties keep their
            // defaults.
            Name = name;
            Id = id;
            VolumeType = volType;
        }

        /// <summary>
        /// Size arrives already numeric, while allocation, health and running status arrive as
        /// string codes.
        /// </summary>
        public HwVolume(string name, string id, ulong size, string logicalServerId, string allocType, string healthStatus, string runningStatus, string parentId, HwVolumeType volumeType, string wwn)
        {
            Name = name;
            Id = id;
            Size = size;
            LogicalServerId = logicalServerId;
            ParentId = parentId;
            VolumeType = volumeType;
            Wwn = wwn;

            // Example: "0" gives Thick, while "1" or an empty string gives Thin.
            if (allocType != null)
            {
                if (allocType.Equals("0"))
                {
                    AllocType = HwAllocType.Thick;
                }
                else
                {
                    AllocType = HwAllocType.Thin;
                }
            }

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

            // Ordinal matching against three codes only; "43", for instance, matches none, so
            // RunningStatus keeps its default.
            if (runningStatus != null)
            {
                if (runningStatus.Equals("27"))
                {
                    RunningStatus = HwRunningStatus.Online;
                }
                else if (runningStatus.Equals("28"))
                {
                    RunningStatus = HwRunningStatus.Offline;
                }
                else if (runningStatus.Equals("53"))
                {
                    RunningStatus = HwRunningStatus.Initializing;
                }
            }
        }

    }
}
