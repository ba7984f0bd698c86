/*
 * Maps port selection kinds to fixed integer codes 0, 2 and 4, with -1 for Unknown.
 */
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// PortSelectType
    /// </summary>
    public enum HwPortSelectType : int
    {
        HostServicePort = 0,

        ManagementPort = 2,

        MaintenancePort = 4,

        Unknown = -1

    }
}
