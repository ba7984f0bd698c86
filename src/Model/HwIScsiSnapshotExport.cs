/*
 * Bundles the iSCSI exports of one snapshot with its SCSI unique ID, mirroring HwFcSnapshotExport
 * for the iSCSI protocol.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwIScsiSnapshotExport : IStorageiSCSISnapshotExport
    {
        #region 接口属性

        public IStorageiSCSIExport[] Exports { get; set; }

        public string SCSIUniqueId { get; set; }

        public HwIScsiSnapshotExport(IStorageiSCSIExport[] exports,string scsiUniqueId)
        {
            this.Exports = exports;
            this.SCSIUniqueId = scsiUniqueId;
        }

        #endregion
    }
}
