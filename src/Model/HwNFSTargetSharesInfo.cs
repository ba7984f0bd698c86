/*
 * Pairs NFS target IP addresses with share ids. Both arrays are stored as given, and the empty
 * constructor leaves them null. Nothing here keeps their lengths matched.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNFSTargetSharesInfo : INFSTargetSharesInfo
    {
        public string[] NFSTargetIPs { get; set; }
        public string[] ShareIds { get; set; }

        public HwNFSTargetSharesInfo(string[] nfsTargetIps, string[] shareIds)
        {
            this.NFSTargetIPs = nfsTargetIps;
            this.ShareIds = shareIds;
        }

        public HwNFSTargetSharesInfo()
        {

        }
    }
}
