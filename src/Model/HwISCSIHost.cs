/*
 * Describes an iSCSI host by name, IP addresses, IQN, ID and OS, and always reports iSCSI as its
 * protocol. The four constructors fill different subsets of these fields, and every one except the
 * first sets the OS to Windows.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwISCSIHost : IISCSIHost
    {
        #region 接口属性

        public string Name
        {
            get;
            set;
        }

        public string[] IpAddresses
        {
            get;
            set;
        }

        public string IQN
        {
            get;
            set;
        }

        public string ID
        {
            get;
            set;
        }

        #endregion

        public HwOSType OS
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on each read rather than stored, so it has no setter and gives the same value
        /// for every instance.
        /// </summary>
        public HwProtocolType Type
        {
            get
            {
                return HwProtocolType.iSCSI;
            }
        }

        public HwISCSIHost(string name, string[] ipAddresses, string iqn, string id, HwOSType os)
        {
            this.Name = name;
            this.IpAddresses = ipAddresses;
            this.IQN = iqn;
            this.ID = id;
            this.OS = os;
        }

        public HwISCSIHost(string name, string[] ipAddresses, string iqn, string id)
        {
            this.Name = name;
            this.IpAddresses = ipAddresses;
            this.IQN = iqn;
            this.ID = id;
            this.OS = HwOSType.Windows;
        }

        /// <summary>
        /// Only the name and ID are known here, so IpAddresses and IQN stay null.
        /// </summary>
        public HwISCSIHost(string name, string id)
        {
            this.Name = name;
            this.ID = id;
            this.OS = HwOSType.Windows;
        }

        /// <summary>
        /// Copies the name, the IQN and the same IpAddresses array reference from another
        /// IISCSIHost implementation.
        /// </summary>
        public HwISCSIHost(IISCSIHost tmphost)
        {
            this.Name = tmphost.Name;
            this.IQN = tmphost.IQN;
            this.IpAddresses = tmphost.IpAddresses;
            this.OS = HwOSType.Windows;
        }
    }
}
