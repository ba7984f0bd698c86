/*
 * Describes one iSCSI export of a volume: a LUN number, an IP address and an IQN, all fixed by the
 * constructor and exposed through IStorageiSCSIExport.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwIScsiExport : IStorageiSCSIExport
    {
        #region  接口属性 

        public int LUNNumber { get; set; }

        public string IPAddress { get; set; }

        public string IQN { get; set; }
        #endregion

        public HwIScsiExport(int lunNumber, string ipAddr, string iqn)
        {
            this.LUNNumber = lunNumber;
            this.IPAddress = ipAddr;
            this.IQN = iqn;
        }
    }
}
