using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// HwOSType
    /// </summary>
    public enum HwOSType
    {
        /// <summary>
        /// Linux
        /// </summary>
        Linux = 0,

        /// <summary>
        /// Windows
        /// </summary>
        Windows = 1,

        /// <summary>
        /// Solaris
        /// </summary>
        Solaris = 2,

        /// <summary>
        /// HP_UX 
        /// </summary>
        HP_UX = 3,

        /// <summary>
        /// AIX
        /// </summary>
        AIX = 4,

        /// <summary>
        /// XenServer
        /// </summary>
        XenServer = 5,

        /// <summary>
        /// Mac_OS 
        /// </summary>
        Mac_OS = 6,

        /// <summary>
        /// VMware_ESX
        /// </summary>
        VMware_ESX = 7,

        /// <summary>
        /// LINUX_VIS
        /// </summary>
        LINUX_VIS = 8,

        /// <summary>
        /// Windows_Server_2012
        /// </summary>
        Windows_Server_2012 = 9,

        /// <summary>
        /// Oracle_VM
        /// </summary>
        Oracle_VM = 10,

        /// <summary>
        /// OpenVMS
        /// </summary>
        OpenVMS = 11,

        /// <summary>
        /// Oracle_VM_Server_for_x86
        /// </summary>
        Oracle_VM_Server_for_x86 = 12,

        /// <summary>
        /// Oracle_VM_Server_for_SPARC
        /// </summary>
        Oracle_VM_Server_for_SPARC = 13
    }
}
