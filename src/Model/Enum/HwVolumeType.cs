using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// 卷类型
    /// </summary>
    public enum HwVolumeType
    {
        /// <summary>
        /// FC/iSCSI/SCISI Lun
        /// </summary>
        LUN = 0,

        /// <summary>
        /// 文件系统
        /// </summary>
        NFS = 1
    }
}
