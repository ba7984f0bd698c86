/*
 * Holds a LUN group's name, ID and the IDs of its member LUNs and snapshots; the two-argument and
 * empty constructors leave the ID arrays null.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class HwLunGroup
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string[] LunIDs { get; set; }
        public string[] SnapshotIDs { get; set; }

        public HwLunGroup(string name, string id, string[] lunIds, string[] snapshotIds)
        {
            Name = name;
            ID = id;
            LunIDs = lunIds;
            SnapshotIDs = snapshotIds;
        }

        public HwLunGroup(string name, string id)
        {
            Name = name;
            ID = id;
        }

        public HwLunGroup()
        {

        }
    }
}
