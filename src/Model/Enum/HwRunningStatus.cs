using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// RunningStatus
    /// </summary>
    public enum HwRunningStatus
    {
        /// <summary>
        /// These values are the array's status codes and are not sequential, so keep each one
        /// exactly as written.
        /// </summary>
        Online = 27,
        Offline = 28,
        Initializing = 53,
        Activated = 43,
        Unactivated = 45,
        RollingBack = 44,
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 连接
        /// </summary>
        LinkUp = 10,

        /// <summary>
        /// 断开
        /// </summary>
        LinkDown = 11
    }
}
