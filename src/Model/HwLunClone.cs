/*
 * A clone of a LUN, exposed through IStorageLUNClone with a name, an ID and a SCSI unique ID, plus
 * the IDs of its source LUN and snapshot. It has no constructor, so callers set the properties
 * directly.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwLunClone : IStorageLUNClone
    {
        #region 接口属性

        public string Name
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public string SCSIUniqueId
        {
            get;
            set;
        }

        #endregion

        public string LunId
        {
            get;
            set;
        }

        public string SnapshotId
        {
            get;
            set;
        }

    }
}
