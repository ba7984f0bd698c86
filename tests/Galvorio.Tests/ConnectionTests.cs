using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class ConnectionTests : ArrayTest
    {
        public ConnectionTests(ArrayFixture array) : base(array) { }

        [Fact]
        public void ConnectLogsInAndDisposeLogsOut()
        {
            var client = Array.Connect();
            // The array counts open sessions: one after Connect, none after Dispose.
            Assert.Equal(1, (int)Array.State()["sessions"]);
            client.Dispose();
            Assert.Equal(0, (int)Array.State()["sessions"]);
        }

        [Fact]
        public void WrongPasswordThrowsTheArraysDescription()
        {
            var e = Assert.Throws<CStorageException>(() => Array.Connect(password: "wrong"));
            // The exception message carries the array's own description text.
            Assert.Contains("The user name or password is incorrect.", e.Message);
        }
    }
}
