/*
 * Runs the LUN restore path: clone seed snapshot 301 onto LUN 11, export the clone to an iSCSI or
 * FC host, unexport it twice, then delete it. CloneAndGet and AssertUnexportedAndDelete bracket
 * each cycle, so the creation checks and the cleanup checks are shared between both protocols.
 */
using System.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class LunRestoreTests : ArrayTest
    {
        public LunRestoreTests(ArrayFixture array) : base(array) { }

        /// <summary>
        /// This checks the clone both on the array and through GetLunClone. The client's Id is the
        /// array snapshot ID with "lun_snap_" prepended, the parent is LUN 11, and the round trip
        /// reports the array WWN as SCSIUniqueId.
        /// </summary>
        private IStorageLUNClone CloneAndGet(IStorageClient client)
        {
            var clone = client.CreateRestoreLUNSnapshotClone("lun_snap_301", "11");
            Assert.StartsWith("Cyleno_Bak_Restore_", clone.Name);
            var onArray = Objects("snapshot").Single(s => (string)s["NAME"] == clone.Name);
            Assert.Equal("lun_snap_" + onArray["ID"], clone.Id);
            Assert.Equal("11", (string)onArray["PARENTID"]);
            var again = client.GetLunClone(clone.Id);
            Assert.Equal(clone.Id, again.Id);
            Assert.Equal((string)onArray["WWN"], again.SCSIUniqueId);
            return clone;
        }

        /// <summary>
        /// Before deleting, this requires the clone to be unexposed and no prefixed host group, LUN
        /// group or mapping view to remain. This means the unexport removes the whole mapping it
        /// built, not just the LUN.
        /// </summary>
        private void AssertUnexportedAndDelete(IStorageClient client, IStorageLUNClone clone)
        {
            Assert.Equal("false", (string)Objects("snapshot").Single(s => (string)s["NAME"] == clone.Name)["EXPOSEDTOINITIATOR"]);
            foreach (var type in new[] { "hostgroup", "lungroup", "mappingview" })
            {
                Assert.DoesNotContain(Objects(type), o => ((string)o["NAME"]).StartsWith("HwCyleno"));
            }
            client.DeleteRestoreLUNSnapshotClone(clone.Id);
            Assert.DoesNotContain(Objects("snapshot"), s => (string)s["NAME"] == clone.Name);
        }

        [Fact]
        public void IscsiRestoreCycle()
        {
            using (var client = Array.Connect())
            {
                var clone = CloneAndGet(client);
                var host = new IscsiHost { IQN = "iqn.2026-01.com.example:esx02" };
                // As with backup exports, two entries come back, one per portal or node.
                Assert.Equal(2, client.ExportRestoreLUNSnapshotClone(clone.Id, host).Length);
                // Hosts created for a restore carry operating system "7", while backup proxies get
                // "1".
                Assert.Equal("7", (string)Objects("host").Single(h => ((string)h["NAME"]).StartsWith("HwCylenoHost_"))["OPERATIONSYSTEM"]);
                client.UnexportRestoreLUNSnapshotClone(clone.Id, host);
                // A repeated unexport finds nothing left to take down.
                client.UnexportRestoreLUNSnapshotClone(clone.Id, host);
                AssertUnexportedAndDelete(client, clone);
            }
        }

        [Fact]
        public void FcRestoreCycle()
        {
            using (var client = Array.Connect())
            {
                var clone = CloneAndGet(client);
                Assert.Equal(2, client.ExportRestoreLUNSnapshotClone(clone.Id, new FcHost()).Length);
                Assert.Equal("true", (string)Objects("snapshot").Single(s => (string)s["NAME"] == clone.Name)["EXPOSEDTOINITIATOR"]);
                client.UnexportRestoreLUNSnapshotClone(clone.Id, new FcHost());
                // The second FC unexport is likewise expected to pass without an error.
                client.UnexportRestoreLUNSnapshotClone(clone.Id, new FcHost());
                AssertUnexportedAndDelete(client, clone);
            }
        }
    }
}
