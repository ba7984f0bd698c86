/*
 * Numbers protocol types 0 to 3, with 0 meaning Unknown.
 */
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// LUN 的协议类型
    /// </summary>
    public enum HwProtocolType
    {
        Unknown = 0,
        iSCSI = 1,
        FC = 2,
        NFS = 3
    }
}
