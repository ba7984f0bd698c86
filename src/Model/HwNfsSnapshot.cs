/*
 * Snapshot of a file system built from raw strings. The creation time text is parsed as a double
 * and converted by DateTimeUtil. Health code "1" maps to Normal, and any other non-null code maps
 * to Faulty.
 */
using System;

using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public sealed class HwNfsSnapshot : IStorageSnapshot
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreationTimeUtc { get; set; }

        public string VolumeId { get; set; }
        public string FsName { get; set; }
        public HwHealthStatus HealthStatus { get; set; }

        public HwNfsSnapshot(string name, string id, string description, string creationTimeUtc, string volumeId, string healthStatus)
        {
            Name = name;
            Id = id;
            Description = description;
            // Throws when the text is null or not a number in the current culture, so construction
            // fails before the health status is read.
            CreationTimeUtc = DateTimeUtil.ConvertDoubleToDateTime(double.Parse(creationTimeUtc));
            VolumeId = volumeId;

            // A null code leaves HealthStatus at its enum default. FsName is never set by the
            // constructor.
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
        }


    }
}
