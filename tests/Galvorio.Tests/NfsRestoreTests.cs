/*
 * Runs the NFS restore path end to end. The test clones filesystem snapshot 401 for share 31 into
 * a new filesystem with its own share, checks the array records and GetNfsShareClone, exports to
 * an NFS host, unexports twice, deletes, and finally expects an export on the deleted share to
 * fail.
 */
using System.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class NfsRestoreTests : ArrayTest
    {
        public NfsRestoreTests(ArrayFixture array) : base(array) { }

        [Fact]
        public void NfsRestoreCycle()
        {
            using (var client = Array.Connect())
            {
                var clone = client.CreateRestoreNFSShareClone("401", "31");
                Assert.StartsWith("Cyleno_Bak_Restore_", clone.Name);
                // The clone's share path is its name at the root, unlike the backup snapshot,
                // which sits under .snapshot.
                Assert.Equal("/" + clone.Name, clone.CloneSharePath);
                var fs = Objects("filesystem").Single(f => (string)f["NAME"] == clone.Name);
                Assert.Equal("401", (string)fs["PARENTSNAPSHOTID"]);
                Assert.Equal((string)fs["ID"], (string)Objects("nfshare").Single(s => (string)s["ID"] == clone.Id)["FSID"]);
                // A fresh clone share starts with no auth clients at all.
                Assert.DoesNotContain(Objects("nfs_share_auth_client"), c => (string)c["PARENTID"] == clone.Id);
                var again = client.GetNfsShareClone(clone.Id);
                Assert.Equal(clone.CloneSharePath, again.CloneSharePath);
                Assert.Equal(clone.Name, again.Name);

                var host = new NfsHost();
                Assert.Equal(new[] { "192.168.20.10" }, client.ExportRestoreNFSShareClone(clone.Id, host).IpAddresses);
                var clients = Objects("nfs_share_auth_client").Where(c => (string)c["PARENTID"] == clone.Id).ToList();
                // The export adds exactly one auth client per host IP address, in the host's
                // order.
                Assert.Equal(host.IpAddresses, clients.Select(c => (string)c["NAME"]));
                // Restore clients get ACCESSVAL "1", where the backup snapshot's checked client
                // had "0".
                Assert.All(clients, c => Assert.Equal("1", (string)c["ACCESSVAL"]));
                client.UnexportRestoreNFSShareClone(clone.Id, host);
                Assert.DoesNotContain(Objects("nfs_share_auth_client"), c => (string)c["PARENTID"] == clone.Id);
                // A repeated unexport finds no client to remove.
                client.UnexportRestoreNFSShareClone(clone.Id, host);

                // Deleting removes both the cloned filesystem and its share.
                client.DeleteRestoreNFSShareClone(clone.Id);
                Assert.DoesNotContain(Objects("filesystem"), f => (string)f["NAME"] == clone.Name);
                Assert.DoesNotContain(Objects("nfshare"), s => (string)s["ID"] == clone.Id);
                // The array refuses the host's clients on a share that is gone.
                Assert.Throws<CStorageException>(() => client.ExportRestoreNFSShareClone(clone.Id, host));
            }
        }
    }
}
