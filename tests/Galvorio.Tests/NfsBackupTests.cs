/*
 * Runs the NFS backup path: snapshot share 31's filesystem, export the snapshot to an NFS host,
 * check the share's auth clients and the filesystem's snapshot directory flag, then unexport and
 * delete. A second test checks that a share already open to every client gets no host clients
 * added.
 */
using System.Linq;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class NfsBackupTests : ArrayTest
    {
        public NfsBackupTests(ArrayFixture array) : base(array) { }

        /// <summary>
        /// This returns the NAME of every auth client whose PARENTID is the share, in the order the
        /// array lists them.
        /// </summary>
        private string[] Clients(string shareId)
        {
            return Objects("nfs_share_auth_client").Where(c => (string)c["PARENTID"] == shareId).Select(c => (string)c["NAME"]).ToArray();
        }

        /// <summary>
        /// This reads ISSHOWSNAPDIR as a raw string, "true" or "false".
        /// </summary>
        private string SnapshotDirShown(string fsId)
        {
            return (string)Objects("filesystem").Single(f => (string)f["ID"] == fsId)["ISSHOWSNAPDIR"];
        }

        [Fact]
        public void NfsBackupCycle()
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateBackupNFSShareSnapshot(client.GetNFSShare("31"), "job");
                var onArray = Objects("fssnapshot").Single(s => (string)s["NAME"] == snapshot.Name);
                // The client joins the array snapshot ID and the share ID with "|", for example
                // "5|31" for array snapshot 5.
                Assert.Equal(onArray["ID"] + "|31", snapshot.Id);
                // The snapshot is reached under the filesystem's .snapshot directory rather than
                // through a new share.
                Assert.Equal("/fs01/.snapshot/" + snapshot.Name, snapshot.SnapshotSharePath);
                var host = new NfsHost();
                Assert.Equal(new[] { "192.168.20.10" }, client.ExportBackupNFSShareSnapshot(snapshot.Id, host).IpAddresses);
                // After the export, share 31 lists three clients in this order, and the one
                // checked next must have ACCESSVAL "0".
                Assert.Equal(new[] { "192.168.30.5", "192.168.30.7", "192.168.30.8" }, Clients("31"));
                Assert.Equal("0", (string)Objects("nfs_share_auth_client").Single(c => (string)c["NAME"] == "192.168.30.7")["ACCESSVAL"]);
                // The export turns on the snapshot directory of filesystem 21, the filesystem
                // behind share 31, and the unexport turns it off again.
                Assert.Equal("true", SnapshotDirShown("21"));
                client.UnexportBackupNFSShareSnapshot(snapshot.Id, host);
                Assert.Equal("false", SnapshotDirShown("21"));
                client.DeleteBackupNFSShareSnapshot(snapshot.Id);
                Assert.DoesNotContain(Objects("fssnapshot"), s => (string)s["NAME"] == snapshot.Name);
            }
        }

        [Fact]
        public void ShareThatGrantsEveryoneGetsNoHostClients()
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateBackupNFSShareSnapshot(client.GetNFSShare("32"), "job");
                client.ExportBackupNFSShareSnapshot(snapshot.Id, new NfsHost());
                // Share 32's only client is "*", so the export leaves that single entry and adds
                // nothing.
                Assert.Equal(new[] { "*" }, Clients("32"));
            }
        }
    }
}
