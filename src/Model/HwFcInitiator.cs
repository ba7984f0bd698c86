/*
 * Holds a Fibre Channel initiator's ID and the ID of the host it belongs to, and decodes its
 * health and running status codes in the constructor.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwFcInitiator
    {
        public string ID
        {
            get;
            set;
        }

        public string ParentHostID
        {
            get;
            set;
        }

        public HwHealthStatus HealthStatus
        {
            get;
            set;
        }

        public HwRunningStatus RunningStatus
        {
            get;
            set;
        }

        public HwFcInitiator(string id, string parentHostId, string healthStatus, string runningStatus)
        {
            ID = id;
            ParentHostID = parentHostId;
            // Only "1" counts as Normal; any other non-null code, such as "2" or "0", is Faulty,
            // and null leaves the enum's default value.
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

            // "27" is Online, "28" is Offline and "0" is Unknown. Any other code, or null, skips
            // every branch and keeps the default value.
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
                else if (runningStatus.Equals("0"))
                {
                    RunningStatus = HwRunningStatus.Unknown;
                }
            }
        }
    }
}
