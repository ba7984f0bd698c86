/*
 * Covers volume snapshots on LUN and filesystem volumes, the filtering of plugin-made snapshots
 * out of snapshot lists, creation time conversion, production snapshots and the array's name
 * checks. Volume IDs carry a four-character type prefix, "lun_" or "nfs_", and the tests strip it
 * to find the array parent.
 */
using System;
using System.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class SnapshotTests : ArrayTest
    {
        public SnapshotTests(ArrayFixture array) : base(array) { }

        /// <summary>
        /// LUN snapshot IDs gain "lun_snap_", while filesystem snapshot IDs stay bare, which is why
        /// the empty prefix in the second case always passes.
        /// </summary>
        [Theory]
        [InlineData("lun_11", "snapshot", "lun_snap_")]
        [InlineData("nfs_21", "fssnapshot", "")]
        public void VolumeSnapshotIsCreatedAndDeleted(string volumeId, string type, string prefix)
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateVolumeSnapshot(volumeId, "before_upgrade", "made by \"a test\"");
                Assert.StartsWith(prefix, snapshot.Id);
                var onArray = Objects(type).Single(s => (string)s["NAME"] == "before_upgrade");
                // Substring(4) drops "lun_" or "nfs_", so "lun_11" must have array parent "11".
                Assert.Equal(volumeId.Substring(4), (string)onArray["PARENTID"]);
                if (type == "snapshot")
                {
                    // RUNNINGSTATUS and the description, including its quotes, are checked only
                    // for LUN snapshots.
                    Assert.Equal("43", (string)onArray["RUNNINGSTATUS"]);
                    Assert.Equal("made by \"a test\"", (string)onArray["DESCRIPTION"]);
                }
                Assert.Contains(client.GetSnapshots(volumeId), s => s.Id == snapshot.Id);
                client.DeleteVolumeSnapshot(volumeId, snapshot.Id);
                Assert.DoesNotContain(Objects(type), s => (string)s["NAME"] == "before_upgrade");
            }
        }

        [Fact]
        public void SnapshotListsLeaveOutBackupSnapshotsAndRestoreClones()
        {
            using (var client = Array.Connect())
            {
                client.CreateBackupLUNSnapshot(client.GetLUN("11"), "job");
                client.CreateRestoreLUNSnapshotClone("lun_snap_301", "11");
                client.CreateBackupNFSShareSnapshot(client.GetNFSShare("31"), "job");
                // After a backup snapshot, a restore clone and an NFS backup snapshot are created,
                // each list still shows only its one seed snapshot.
                Assert.Equal(new[] { "db01_daily" }, client.GetSnapshots("lun_11").Select(s => s.Name));
                Assert.Equal(new[] { "fs01_weekly" }, client.GetSnapshots("nfs_21").Select(s => s.Name));
            }
        }

        [Fact]
        public void SnapshotTimeIsConvertedToUtcThroughTheArraysTimeZone()
        {
            using (var client = Array.Connect())
            {
                // GetSnapshot accepts both a "lun_snap_" ID and a bare filesystem snapshot ID such
                // as "401".
                var snapshot = client.GetSnapshot("lun_snap_301");
                Assert.Equal("db01_daily", snapshot.Name);
                // The seed's TIMESTAMP 1767225600 is 2026-01-01 00:00 on the array, which runs at +08:00.
                Assert.Equal(new DateTime(2025, 12, 31, 16, 0, 0), snapshot.CreationTimeUtc);
                Assert.Equal("fs01_weekly", client.GetSnapshot("401").Name);
            }
        }

        [Theory]
        [InlineData("lun_11")]
        [InlineData("nfs_21")]
        public void ProductionSnapshotsAreCreatedListedAndDeleted(string volumeId)
        {
            using (var client = Array.Connect())
            {
                var snapshot = client.CreateProductionSnapshot(volumeId, "job");
                Assert.StartsWith("Prod_", snapshot.Name);
                // The production list holds only the new snapshot and leaves out the seed
                // snapshots, then is empty after the delete.
                Assert.Equal(new[] { snapshot.Id }, client.GetProductionSnapshots(volumeId).Select(s => s.Id));
                client.DeleteProductionSnapshot(volumeId, snapshot.Id);
                Assert.Empty(client.GetProductionSnapshots(volumeId));
            }
        }

        [Theory]
        [InlineData("bad-name", "Incorrect format. Name can contain only letters, numbers, and underlines.")]
        [InlineData("a_name_of_thirty_two_characters_", "Incorrect format. Name cannot exceed max length 31.")]
        [InlineData("db01_daily", "The snapshot name db01_daily is duplicated")]
        public void SnapshotNameIsChecked(string name, string message)
        {
            using (var client = Array.Connect())
            {
                Assert.Equal(message, Assert.Throws<CStorageException>(() => client.CreateVolumeSnapshot("lun_11", name, "")).Message);
            }
        }
    }
}
