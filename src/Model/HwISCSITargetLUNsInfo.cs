/*
 * Pairs the iSCSI target IP addresses with the LUN IDs reachable through them, kept as the two
 * arrays passed to the constructor.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwISCSITargetLUNsInfo : IISCSITargetLUNsInfo
    {
        public string[] ISCSITargetIPs { get; set; }

        public string[] LunIds { get; set; }

        public HwISCSITargetLUNsInfo(string[] iScsiTargetIPs, string[] lunIds)
        {
            ISCSITargetIPs = iScsiTargetIPs;
            LunIds = lunIds;
        }
    }
}
