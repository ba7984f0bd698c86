/*
 * A Fibre Channel adapter identified by node and port WWN; HwFcHost creates these with the colons
 * already removed when it copies a host.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwFibreChannelAdapter : IFibreChannelAdapter
    {
        #region 接口属性

        public string NodeWWN
        {
            get;
            set;
        }

        public string PortWWN
        {
            get;
            set;
        }

        #endregion

        public HwFibreChannelAdapter(string nodeWwn, string portWwn)
        {
            this.NodeWWN = nodeWwn;
            this.PortWWN = portWwn;
        }
    }
}
