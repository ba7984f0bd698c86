/*
 * Export addresses for an NFS snapshot. The constructor sets only the IP array, so
 * SnapshotSharePath stays null until it is assigned.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNFSSnapshotExport : IStorageNFSSnapshotExport
    {

        public string[] IpAddresses { get; set; }
        public string SnapshotSharePath { get; set; }

        public HwNFSSnapshotExport(string[] ipAddresses)
        {
            IpAddresses = ipAddresses;
        }
    }
}
