/*
 * Carries one Fibre Channel export of a volume: the LUN number it is presented under and the node
 * and port WWNs, all set once by the constructor.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwFcExport : IStorageFibreChannelExport
    {
        public int LUNNumber { get; set; }

        public string NodeWWN { get; set; }

        public string PortWWN { get; set; }

        public HwFcExport(int lunId, string nodeWwn, string portWwn)
        {
            this.LUNNumber = lunId;
            this.NodeWWN = nodeWwn;
            this.PortWWN = portWwn;
        }
    }
}
