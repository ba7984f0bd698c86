/*
 * Represents a LUN for the plugin interface, with extra array-side fields such as volume ID,
 * logical server, allocation type, parent and status. It can be built from a bare name and ID, or
 * copied from an HwVolume. It can also be decoded from the raw string codes of a REST record,
 * where allocation, health and running states are mapped to enums.
 */
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public sealed class HwLun : IStorageLUN
    {
        #region 接口属性 

        public string Name
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public ulong Size
        {
            get;
            set;
        }

        public string SCSIUniqueId
        {
            get;
            set;
        }

        #endregion

        public string VolumeId 
        { get;
            set;
        }

        public string LogicalServerId
        {
            get;
            set;
        }

        public HwAllocType AllocType { get; set; }

        public string ParentId
        {
            get;
            set;
        }

        public HwHealthStatus HealthStatus { get; set; }

        public HwRunningStatus RunningStatus { get; set; }

        /// <summary>
        /// None of these constructors sets Wwn; the HwVolume copy stores the volume's WWN in
        /// SCSIUniqueId instead.
        /// </summary>
        public string Wwn { get; set; }



        public HwLun(string name, string id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Id drops the first four characters of the volume ID, so "lun_12" gives "12". VolumeId
        /// keeps the full prefixed value, and the volume's Wwn becomes SCSIUniqueId.
        /// </summary>
        public HwLun(HwVolume vol)
        {
            Name = vol.Name;
            Id = vol.Id.Substring(4);
            Size = vol.Size;
            LogicalServerId = vol.LogicalServerId;
            ParentId = vol.ParentId;
            AllocType = vol.AllocType;
            HealthStatus = vol.HealthStatus;
            RunningStatus = vol.RunningStatus;
            this.VolumeId = vol.Id;
            this.SCSIUniqueId = vol.Wwn;
        }

        public HwLun(string name, string id, ulong size, string logicalServerId, string allocType,
            string healthStatus, string runningStatus, string parentId, string volumeId, string sCSIUniqueId)
        {
            Name = name;
            Id = id;
            Size = size;
            LogicalServerId = logicalServerId;
            ParentId = parentId;
            VolumeId = volumeId;
            SCSIUniqueId = sCSIUniqueId;
            // "0" means Thick and any other non-null code means Thin; null leaves AllocType at its
            // default.
            if (allocType != null)
            {
                if (allocType.Equals("0"))
                {
                    this.AllocType = HwAllocType.Thick;
                }
                else
                {
                    this.AllocType = HwAllocType.Thin;
                }
            }
            // Only "1" is Normal; every other non-null health code is Faulty.
            if (healthStatus != null)
            {
                if (healthStatus.Equals("1"))
                {
                    this.HealthStatus = HwHealthStatus.Normal;
                }
                else
                {
                    this.HealthStatus = HwHealthStatus.Faulty;
                }
            }
            // Unlike the initiator classes, this accepts "53" as Initializing and has no "0" case.
            // So "0", or any other unlisted code, leaves RunningStatus at its default.
            if (runningStatus != null)
            {
                if (runningStatus.Equals("27"))
                {
                    this.RunningStatus = HwRunningStatus.Online;
                }
                else if (runningStatus.Equals("28"))
                {
                    this.RunningStatus = HwRunningStatus.Offline;
                }
                else if (runningStatus.Equals("53"))
                {
                    this.RunningStatus = HwRunningStatus.Initializing;
                }
            }


            
        }
    }
}
