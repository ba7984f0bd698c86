using System.Linq;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class BrowseTests : ArrayTest
    {
        public BrowseTests(ArrayFixture array) : base(array) { }

        [Fact]
        public void VolumesAreLunsAndFileSystemsOutsideVstores()
        {
            using (var client = Array.Connect())
            {
                // Volume ids join a type prefix and the array's id (lun_11, nfs_21), while GetLUN
                // and GetNFSShare take the bare id.
                Assert.Equal(new[] { "lun_11", "lun_12", "nfs_21", "nfs_22" }, client.GetVolumes().Select(v => v.Id));
                Assert.Equal("db01", client.GetVolume("lun_11").Name);
                Assert.Equal("fs02", client.GetVolume("nfs_22").Name);
            }
        }

        [Fact]
        public void RestoreClonesAreHiddenFromVolumes()
        {
            using (var client = Array.Connect())
            {
                var clone = client.CreateRestoreNFSShareClone("401", "31");
                Assert.Contains(Objects("filesystem"), f => (string)f["NAME"] == clone.Name);
                // The clone is a file system on the array, yet names starting with
                // Cyleno_Bak_Restore stay out of GetVolumes.
                Assert.DoesNotContain(client.GetVolumes(), v => v.Name.StartsWith("Cyleno_Bak_Restore"));
            }
        }

        [Fact]
        public void LunVolumeHasItsLun()
        {
            using (var client = Array.Connect())
            {
                var lun = client.GetLUNs("lun_11").Single();
                // Size is in bytes: 2097152 × 512 = 1073741824 (1 GiB).
                Assert.Equal(2097152UL * 512, lun.Size);
                Assert.Equal("6a0b1c2d3e4f50610000000000000011", lun.SCSIUniqueId);
                Assert.Equal("db01", client.GetLUN("11").Name);
                // A file system volume gives an empty list, not null.
                Assert.Empty(client.GetLUNs("nfs_21"));
            }
        }

        [Fact]
        public void FileSystemVolumeHasItsSharesWithNfsAddresses()
        {
            using (var client = Array.Connect())
            {
                var share = client.GetNFSShares("nfs_21").Single();
                // The path keeps its trailing slash.
                Assert.Equal("/fs01/", share.Path);
                Assert.Equal(new[] { "192.168.20.10" }, share.Exports.IpAddresses);
                Assert.Equal("/fs02/", client.GetNFSShare("32").Path);
            }
        }

        [Fact]
        public void TargetInfoListsIscsiTargetsAndLunsAndNfsAddressesAndShares()
        {
            using (var client = Array.Connect())
            {
                var iscsi = client.GetiSCSILUNsTargetInfo().Single();
                Assert.Equal(new[] { "192.168.10.10", "192.168.10.11" }, iscsi.ISCSITargetIPs);
                Assert.Contains("11", iscsi.LunIds);
                var nfs = client.GetNFSSharesTargetInfo().Single();
                Assert.Equal(new[] { "192.168.20.10" }, nfs.NFSTargetIPs);
                Assert.Equal(new[] { "31", "32" }, nfs.ShareIds);
            }
        }

        [Fact]
        public void IscsiHostMayReachTheArraysLuns()
        {
            using (var client = Array.Connect())
            {
                // The default host has no IQN, and the LUN is still listed.
                Assert.Contains(client.GetLUNsThatMayBeAccessedByIScsiHost(new IscsiHost()), l => l.Id == "11");
            }
        }

        [Fact]
        public void FcHostMayReachLunsOnlyThroughAHealthyOnlineInitiator()
        {
            using (var client = Array.Connect())
            {
                // Lists LUNs the host could reach, unlike GetLUNsAccessibleByFcHost below, which
                // lists only those mapped to it.
                Assert.Contains(client.GetLUNsThatMayBeAccessedByFcHost(new FcHost()), l => l.Id == "12");
                var offline = new FcHost { Adapters = new[] { new FcAdapter { NodeWWN = "2000000e1e2a3b4d", PortWWN = "2100000e1e2a3b4d" } } };
                // This adapter differs from the seeded healthy one in its last digit, and the
                // answer is null, not an empty list.
                Assert.Null(client.GetLUNsThatMayBeAccessedByFcHost(offline));
            }
        }

        [Fact]
        public void FcHostAccessesTheLunsMappedToIt()
        {
            using (var client = Array.Connect())
            {
                Assert.Equal(new[] { "12" }, client.GetLUNsAccessibleByFcHost(new FcHost()).Select(l => l.Id));
            }
        }
    }
}
