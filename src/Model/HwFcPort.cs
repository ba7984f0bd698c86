/*
 * Describes a Fibre Channel port by name, ID and WWN, and turns its numeric port type code into an
 * HwPortType value.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwFcPort
    {
        public string Name { get; set; }

        public string ID { get; set; }

        public HwPortType PortType { get; set; }

        public string Wwn { get; set; }

        public HwFcPort(string name, string id, string portType, string wwn)
        {
            Name = name;
            ID = id;
            Wwn = wwn;
            // portType must not be null because Equals is called on it. Codes other than "-1",
            // "2", "3" and "4" leave PortType at its default.
            if (portType.Equals("-1"))
            {
                PortType = HwPortType.Unknown;
            }
            else if (portType.Equals("2"))
            {
                PortType = HwPortType.Initiator;
            }
            else if (portType.Equals("3"))
            {
                PortType = HwPortType.Target;
            }
            else if (portType.Equals("4"))
            {
                PortType = HwPortType.IniAndTar;
            }
        }
    }
}
