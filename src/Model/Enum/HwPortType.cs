/*
 * Maps port roles to fixed integer codes 2, 3 and 4, with -1 for Unknown.
 */
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// PortType
    /// </summary>
    public enum HwPortType
    {
        Unknown = -1,

        Initiator = 2,

        Target = 3,

        IniAndTar = 4

    }
}
