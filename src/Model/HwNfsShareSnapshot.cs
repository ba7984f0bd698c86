/*
 * Plain holder for an NFS share snapshot's name, id, path and share id; every property starts
 * null.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNfsShareSnapshot : IStorageNFSShareSnapshot
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string SnapshotSharePath { get; set; }
        public string NFSShareId { get; set; }
    }
}
