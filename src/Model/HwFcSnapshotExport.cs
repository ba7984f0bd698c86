/*
 * Groups the Fibre Channel exports of one snapshot with its SCSI unique ID; the constructor stores
 * the array as given and builds nothing itself.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwFcSnapshotExport : IStorageFibreChannelSnapshotExport
    {
        #region 接口属性

        public IStorageFibreChannelExport[] Exports { get; set; }

        public string SCSIUniqueId { get; set; }

        #endregion

        public HwFcSnapshotExport(IStorageFibreChannelExport[] exports,string scsiUniqueId)
        {
            this.Exports = exports;
            this.SCSIUniqueId = scsiUniqueId;
        }
    }
}
