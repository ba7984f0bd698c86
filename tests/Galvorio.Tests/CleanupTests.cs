using System.Linq;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class CleanupTests : ArrayTest
    {
        public CleanupTests(ArrayFixture array) : base(array) { }

        private string[] Names(string type)
        {
            return Objects(type).Select(o => (string)o["NAME"]).ToArray();
        }

        [Fact]
        public void LeftoversGoAndTheUsersObjectsStay()
        {
            using (var client = Array.Connect())
            {
                // An IQN that is not in the seed.
                var host = new IscsiHost { IQN = "iqn.2026-01.com.example:proxy03" };
                var lunSnapshot = client.CreateBackupLUNSnapshot(client.GetLUN("11"), "job");
                client.ExportBackupLUNSnapshot(lunSnapshot.Id, host);
                var fcSnapshot = client.CreateBackupLUNSnapshot(client.GetLUN("12"), "job");
                client.ExportBackupLUNSnapshot(fcSnapshot.Id, new FcHost(), new int[0]);
                client.CreateBackupNFSShareSnapshot(client.GetNFSShare("31"), "job");
                var clone = client.CreateRestoreNFSShareClone("401", "31");
                client.CreateVolumeSnapshot("lun_12", "keep_me", "");
                // Kept to prove below that cleanup leaves the LUNs untouched.
                var before = Array.State();

                client.DeleteTempStorageInfrastructure();

                // Only objects the plug-in made go; the seeded db01_daily and the user's keep_me,
                // made through the plug-in but by name, stay.
                Assert.Equal(new[] { "db01_daily", "keep_me" }, Names("snapshot"));
                Assert.Equal(new[] { "fs01_weekly" }, Names("fssnapshot"));
                Assert.Equal(new[] { "fs01", "fs02" }, Names("filesystem"));
                Assert.Equal(new[] { "31", "32" }, Objects("nfshare").Select(s => (string)s["ID"]));
                Assert.Equal(new[] { "41", "42" }, Objects("nfs_share_auth_client").Select(c => (string)c["ID"]));
                Assert.Equal(new[] { "esx-fc-01" }, Names("host"));
                Assert.Equal(new[] { "esx_cluster" }, Names("hostgroup"));
                Assert.Equal(new[] { "esx_luns" }, Names("lungroup"));
                Assert.Equal(new[] { "esx_view" }, Names("mappingview"));
                Assert.Equal(before["objects"]["lun"].ToString(), Objects("lun").ToString());
                // The initiator stays on the array, detached from the removed host.
                Assert.Equal("", (string)Objects("iscsi_initiator").Single(i => (string)i["ID"] == host.IQN)["PARENTID"]);
                // The seeded FC mapping still works after cleanup.
                Assert.Equal(new[] { "12" }, client.GetLUNsAccessibleByFcHost(new FcHost()).Select(l => l.Id));
                Assert.DoesNotContain(Names("filesystem"), n => n == clone.Name);
            }
        }
    }
}
