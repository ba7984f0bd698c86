/*
 * Describes an Ethernet port. Its name, ID, IPv4 address, mask and bond name are stored as given.
 * The three status arguments arrive as numeric code strings, and the constructor turns them into
 * enum values. Any code that is not listed, including null, falls to the default branch and
 * becomes Unknown, so the three enum properties are always set.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwEthPort
    {
        public string Name
        {
            get;
            set;
        }

        public string ID
        {
            get;
            set;
        }

        public string IPV4ADDR
        {
            get;
            set;
        }

        public string IPV4MASK
        {
            get;
            set;
        }

        public string BondName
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

        public HwPortSelectType PortSelectType
        {
            get;
            set;
        }

        public HwEthPort(string name, string id, string ipV4Addr, string ipv4NetMask, string healthStatus,
            string runningStatus, string portSelectType, string bondName)
        {
            Name = name;
            ID = id;
            IPV4ADDR = ipV4Addr;
            IPV4MASK = ipv4NetMask;
            BondName = bondName;
            // Health codes: "1" is Normal and "2" is Faulty, while "0" and every unlisted value
            // are Unknown; a null string also reaches the default branch.
            switch (healthStatus)
            {
                case "0":
                    HealthStatus = HwHealthStatus.Unknown;
                    break;
                case "1":
                    HealthStatus = HwHealthStatus.Normal;
                    break;
                case "2":
                    HealthStatus = HwHealthStatus.Faulty;
                    break;
                default:
                    HealthStatus = HwHealthStatus.Unknown;
                    break;
            }
            // Running codes "10" and "11" are link up and link down. A code such as "27", which
            // the initiator classes read as Online, gives Unknown here.
            switch (runningStatus)
            {
                case "10":
                    RunningStatus = HwRunningStatus.LinkUp;
                    break;
                case "11":
                    RunningStatus = HwRunningStatus.LinkDown;
                    break;
                default:
                    RunningStatus = HwRunningStatus.Unknown;
                    break;
            }
            // Port role codes "0", "2" and "4" map to host service, management and maintenance
            // ports; "1", "3" and any other value give Unknown.
            switch (portSelectType)
            {
                case "0":
                    PortSelectType = HwPortSelectType.HostServicePort;
                    break;
                case "2":
                    PortSelectType = HwPortSelectType.ManagementPort;
                    break;
                case "4":
                    PortSelectType = HwPortSelectType.MaintenancePort;
                    break;
                default:
                    PortSelectType = HwPortSelectType.Unknown;
                    break;
            }
        }
    }
}
