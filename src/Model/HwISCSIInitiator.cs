/*
 * Holds an iSCSI initiator's ID and parent host ID, and decodes its status codes the same way
 * HwFcInitiator does.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwISCSIInitiator
    {
        public string ID { get; set; }

        public string ParentHostID { get; set; }

        public HwHealthStatus HealthStatus { get; set; }

        public HwRunningStatus RunningStatus { get; set; }

        public HwISCSIInitiator(string id, string parentHostId, string healthStatus, string runningStatus)
        {
            this.ID = id;
            this.ParentHostID = parentHostId;
            // "1" gives Normal and any other non-null code gives Faulty; a null health string
            // leaves the enum's default value.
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

            // Recognises "27" as Online, "28" as Offline and "0" as Unknown. Unrecognised codes
            // and null keep RunningStatus at the enum's default value.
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
                else if (runningStatus.Equals("0"))
                {
                    this.RunningStatus = HwRunningStatus.Unknown;
                }
            }
        }
    }
}
