/*
 * Checks the system-level answers: the storage name for an admin and for a vstore user, the OS
 * version string, and the protocol set. The protocol tests reseed the array with Array.Reset to
 * show how the set narrows to NFS, or fails when it would be empty.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class SystemTests : ArrayTest
    {
        public SystemTests(ArrayFixture array) : base(array) { }

        [Fact]
        public void StorageNameIsTheSystemsNameAndTheVstoresForItsUsers()
        {
            using (var client = Array.Connect())
            {
                Assert.Equal("GalvorioArray01", client.GetStorageName());
            }
            // A vstore user gets the system name with "." and the vstore's name appended.
            using (var client = Array.Connect("vsadmin", "Vstore@1234"))
            {
                Assert.Equal("GalvorioArray01.vstore01", client.GetStorageName());
            }
        }

        [Fact]
        public void OsVersionIsModelVersionAndPatch()
        {
            using (var client = Array.Connect())
            {
                // Model, version and patch are joined with underscores.
                Assert.Equal("5500V5_V500R007C10_SPC100", client.GetStorageOsVersion());
            }
        }

        [Fact]
        public void SupportedProtocolsFollowInitiatorsAndNfsService()
        {
            using (var client = Array.Connect())
            {
                // The three protocols come back together as one flags value.
                Assert.Equal(EStorageProtocols.ISCSI | EStorageProtocols.FibreChannel | EStorageProtocols.NFS, client.GetSupportedProtocols());
            }
        }

        [Fact]
        public void LaterV300ReleasesCloneFileSystems()
        {
            Array.Reset("v300r007.json");
            using (var client = Array.Connect())
            {
                // With this seed, only NFS remains.
                Assert.Equal(EStorageProtocols.NFS, client.GetSupportedProtocols());
            }
        }

        [Fact]
        public void ArrayWithNoProtocolThrows()
        {
            Array.Reset("no-protocols.json");
            using (var client = Array.Connect())
            {
                // An empty protocol set becomes a CStorageException with this exact message
                // instead of a zero flags value.
                Assert.Equal("No supported protocols.", Assert.Throws<CStorageException>(() => client.GetSupportedProtocols()).Message);
            }
        }
    }
}
