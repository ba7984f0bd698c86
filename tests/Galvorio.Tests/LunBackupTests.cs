/*
 * Runs the LUN backup path against the fixture's array. Each cycle test creates a backup snapshot
 * of a LUN, exports it to an iSCSI or FC host, checks both the client's return values and the
 * objects the array records, then unexports and deletes the snapshot. The checks read array
 * records through Objects, so they test the array-side effect of each call and not only what the
 * client reports. One test reseeds the array with Array.Reset before connecting, so it starts from
 * a different layout of views.
 */
using System.Linq;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class LunBackupTests : ArrayTest
    {
        public LunBackupTests(ArrayFixture array) : base(array) { }

        /// <summary>
        /// Single throws unless exactly one array snapshot matches when its ID is given the
        /// "lun_snap_" prefix the client uses. The result is true only when EXPOSEDTOINITIATOR is
        /// the literal string "true".
        /// </summary>
        private bool Exposed(string snapshotId)
        {
            return (string)Objects("snapshot").Single(s => "lun_snap_" + s["ID"] == snapshotId)["EXPOSEDTOINITIATOR"] == "true";
        }

        [Fact]
        public void IscsiBackupCycle()
        {
            var log = new MessageLog();
            using (var client = Array.Connect(logger: log))
            {
                var snapshot = client.CreateBackupLUNSnapshot(client.GetLUN("11"), "job");
                Assert.StartsWith("HwCylenoBackup_", snapshot.Name);
                var host = new IscsiHost { IQN = "iqn.2026-01.com.example:proxy02" };
                // The export returns one entry per target portal, two here, and the first entry's
                // IQN names its own portal.
                var exports = client.ExportBackupLUNSnapshot(snapshot.Id, host);
                Assert.Equal(new[] { "192.168.10.10", "192.168.10.11" }, exports.Select(e => e.IPAddress));
                Assert.Equal("iqn.2006-08.com.galvorio:array01:20400:192.168.10.10", exports[0].IQN);
                Assert.All(exports, e => Assert.Equal(1, e.LUNNumber));
                // The host LUN number must also reach the logger passed to Connect, which is why
                // this test builds its own MessageLog.
                Assert.Contains(log.Messages, m => m.Contains("LUNNumber : 1 |"));
                Assert.True(Exposed(snapshot.Id));
                // Exactly one prefixed host must exist after the export, and it must carry
                // operating system "1". The restore tests expect "7" on the same field.
                var arrayHost = Objects("host").Single(h => ((string)h["NAME"]).StartsWith("HwCylenoHost_"));
                Assert.Equal("1", (string)arrayHost["OPERATIONSYSTEM"]);
                // The initiator record is keyed by the host's IQN, and its PARENTID must be the ID
                // of the prefixed host.
                Assert.Equal((string)arrayHost["ID"], (string)Objects("iscsi_initiator").Single(i => (string)i["ID"] == host.IQN)["PARENTID"]);
                // The export leaves exactly one prefixed object of each mapping type. The restore
                // tests check that none of them remain after an unexport.
                foreach (var type in new[] { "hostgroup", "lungroup", "mappingview" })
                {
                    Assert.Single(Objects(type), o => ((string)o["NAME"]).StartsWith("HwCyleno"));
                }
                // Hosts it was not exported to take nothing away.
                client.UnexportBackupLUNSnapshot(snapshot.Id, new IscsiHost { IQN = "iqn.2026-01.com.example:proxy03" });
                // An FcHost unexport on an iSCSI-exported snapshot must also leave the exposure in
                // place.
                client.UnexportBackupLUNSnapshot(snapshot.Id, new FcHost());
                Assert.True(Exposed(snapshot.Id));
                client.UnexportBackupLUNSnapshot(snapshot.Id, host);
                Assert.False(Exposed(snapshot.Id));
                client.DeleteBackupLUNSnapshot(snapshot.Id);
                Assert.DoesNotContain(Objects("snapshot"), s => (string)s["NAME"] == snapshot.Name);
            }
        }

        [Fact]
        public void FcBackupCycle()
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateBackupLUNSnapshot(client.GetLUN("12"), "job");
                // With no occupied LUN numbers passed in, every export entry gets host LUN number
                // 1.
                var exports = client.ExportBackupLUNSnapshot(snapshot.Id, new FcHost(), new int[0]);
                // There is one entry per array node WWN, and each entry repeats the host's port
                // WWN.
                Assert.Equal(new[] { "2400A0B1C2D3E4F0", "2400A0B1C2D3E4F1" }, exports.Select(e => e.NodeWWN));
                Assert.All(exports, e => Assert.Equal("2100000e1e2a3b4c", e.PortWWN));
                Assert.All(exports, e => Assert.Equal(1, e.LUNNumber));
                Assert.True(Exposed(snapshot.Id));
                // A bare FcHost is enough to find and remove the FC mapping.
                client.UnexportBackupLUNSnapshot(snapshot.Id, new FcHost());
                Assert.False(Exposed(snapshot.Id));
                client.DeleteBackupLUNSnapshot(snapshot.Id);
                Assert.DoesNotContain(Objects("snapshot"), s => (string)s["NAME"] == snapshot.Name);
            }
        }

        [Fact]
        public void FcUnexportFindsTheLunGroupAmongTheHostGroupsViews()
        {
            // The plug-in's host group also sits in a view of the array's admin that has no LUN group.
            Array.Reset("two-views.json");
            using (var client = Array.Connect())
            {
                // Snapshot 301 comes from the seed, and the unexport must choose the view that
                // carries the LUN group over the one that lacks it.
                client.UnexportBackupLUNSnapshot("lun_snap_301", new FcHost());
                Assert.False(Exposed("lun_snap_301"));
            }
        }

        [Fact]
        public void FcHostLunNumberAvoidsOccupiedNumbers()
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateBackupLUNSnapshot(client.GetLUN("12"), "job");
                // With 1 and 2 already occupied on the host, the export picks 3 for every entry.
                var exports = client.ExportBackupLUNSnapshot(snapshot.Id, new FcHost(), new[] { 1, 2 });
                Assert.All(exports, e => Assert.Equal(3, e.LUNNumber));
                // Each hostLunIds entry in the array state holds the snapshot's bare ID at index 1
                // and the assigned number at index 2.
                Assert.Contains(Array.State()["hostLunIds"], h => "lun_snap_" + h[1] == snapshot.Id && (int)h[2] == 3);
            }
        }
    }
}
