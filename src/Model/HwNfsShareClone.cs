/*
 * Plain holder for an NFS share clone's name, id and path, plus a share id and a snapshot id.
 * Every property starts null.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNfsShareClone : IStorageNFSShareClone
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string CloneSharePath { get; set; }
        public string NFSShareId { get; set; }
        public string SnapshotId { get; set; }
    }
}
