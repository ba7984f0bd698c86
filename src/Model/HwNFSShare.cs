/*
 * Describes an NFS share by its name, id, path, export details and volume id. The full constructor
 * stores each argument unchanged. The empty constructor leaves every property null for later
 * assignment.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNFSShare : IStorageNFSShare
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Path { get; set; }
        public IStorageNFSExport Exports { get; set; }
        public string VolumeId { get; set; }

        public HwNFSShare(string name, string id, string path, IStorageNFSExport exports, string volumeId)
        {
            Name = name;
            Id = id;
            Path = path;
            Exports = exports;
            VolumeId = volumeId;
        }

        public HwNFSShare()
        {

        }
    }
}
