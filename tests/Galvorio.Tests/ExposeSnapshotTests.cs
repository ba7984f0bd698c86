using System.Linq;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class ExposeSnapshotTests : ArrayTest
    {
        public ExposeSnapshotTests(ArrayFixture array) : base(array) { }

        private string CopyExposed()
        {
            // Exporting a LUN snapshot adds a copy named cyleno_clone_ plus the snapshot id; null
            // when that copy is absent.
            return (string)Objects("snapshot").SingleOrDefault(s => (string)s["NAME"] == "cyleno_clone_lun_snap_301")?["EXPOSEDTOINITIATOR"];
        }

        [Fact]
        public void IscsiSnapshotExportCycle()
        {
            using (var client = Array.Connect())
            {
                var host = new IscsiHost { IQN = "iqn.1991-05.com.microsoft:proxy01" };
                var export = client.ExportLUNSnapshot("lun_snap_301", "11", host);
                Assert.Equal(2, export.Exports.Length);
                Assert.Equal("true", CopyExposed());
                Assert.Equal((string)Objects("snapshot").Single(s => (string)s["NAME"] == "cyleno_clone_lun_snap_301")["WWN"], export.SCSIUniqueId);
                // A second export reuses the same copy, so the WWN matches.
                Assert.Equal(export.SCSIUniqueId, client.ExportLUNSnapshot("lun_snap_301", "11", host).SCSIUniqueId);
                client.UnexportLUNSnapshot("lun_snap_301", "11", host);
                // Unexport removes the copy itself, not just its exposure.
                Assert.Null(CopyExposed());
            }
        }

        [Fact]
        public void FcSnapshotExportCycle()
        {
            using (var client = Array.Connect())
            {
                var export = client.ExportLUNSnapshot("lun_snap_301", "11", new FcHost(), new[] { 1 });
                Assert.Equal(2, export.Exports.Length);
                // LUN number 1 is passed as occupied, so both exports get 2.
                Assert.All(export.Exports, e => Assert.Equal(2, e.LUNNumber));
                Assert.Equal("true", CopyExposed());
                client.UnexportLUNSnapshot("lun_snap_301", "11", new FcHost());
                Assert.Null(CopyExposed());
            }
        }

        [Fact]
        public void NfsSnapshotExportCycle()
        {
            using (var client = Array.Connect())
            {
                var host = new NfsHost();
                var export = client.ExportNFSShareSnapshot("401", "31", host);
                Assert.Equal(new[] { "192.168.20.10" }, export.IpAddresses);
                // The share path "/fs01/" joined with "/.snapshot/" and the snapshot name, keeping
                // the double slash.
                Assert.Equal("/fs01//.snapshot/fs01_weekly", export.SnapshotSharePath);
                // The share gets an auth client for the host's address.
                Assert.Contains(Objects("nfs_share_auth_client"), c => (string)c["PARENTID"] == "31" && (string)c["NAME"] == "192.168.30.8");
                // The snapshot directory is shown only while the export lasts.
                Assert.Equal("true", (string)Objects("filesystem").Single(f => (string)f["ID"] == "21")["ISSHOWSNAPDIR"]);
                client.UnexportNFSShareSnapshot("401", "31", host);
                Assert.Equal("false", (string)Objects("filesystem").Single(f => (string)f["ID"] == "21")["ISSHOWSNAPDIR"]);
            }
        }
    }
}
