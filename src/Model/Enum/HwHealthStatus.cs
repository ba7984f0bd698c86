using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// HealthStatus
    /// </summary>
    public enum HwHealthStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 正常
        /// </summary>
        Normal = 1,

        /// <summary>
        /// 故障
        /// </summary>
        Faulty = 2
    }
}
