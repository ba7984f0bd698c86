/*
 * Holds the IP addresses of an NFS export as the array passed in; the parameterless constructor
 * leaves the array null.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNFSExport : IStorageNFSExport
    {

        public string[] IpAddresses { get; set; }
        public HwNFSExport()
        { }

        public HwNFSExport(string[] ipAddrs)
        {
            IpAddresses = ipAddrs;
        }
    }
}
