using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// AllocType
    /// </summary>
    public enum HwAllocType
    {
        /// <summary>
        /// thick
        /// </summary>
        Thick = 0,

        /// <summary>
        /// thin
        /// </summary>
        Thin = 1

    }
}
