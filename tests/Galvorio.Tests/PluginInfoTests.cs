/*
 * Checks the plugin's static description, read from ArrayFixture.Plugin() without connecting to
 * the array: its identity, name, version, default port, protocol text and image sizes (one
 * 64-pixel image and four 16-pixel images).
 */
using System;
using System.Drawing;
using Xunit;

namespace Galvorio.Tests
{
    public sealed class PluginInfoTests
    {
        [Fact]
        public void InfoAnswersThePluginsValuesAndImages()
        {
            var info = ArrayFixture.Plugin().Info;
            Assert.Equal(Guid.Parse("1DC51D4B-89E1-40F5-A771-3BF3A251BC19"), info.Id);
            Assert.Equal("Galvorio", info.Name);
            Assert.Equal("Galvorio", info.StorageTypeName);
            Assert.Equal(new Version(1, 0, 23, 0), info.PluginVersion);
            Assert.Equal(8088, info.DefaultPluginPort);
            Assert.Contains("iSCSI", info.Description);
            Assert.Equal(new Size(64, 64), info.Images.PluginImage64.Size);
            foreach (var image in new[] { info.Images.PluginImage16, info.Images.StorageImage16, info.Images.VolumeImage16, info.Images.SnapshotImage16 })
            {
                Assert.Equal(new Size(16, 16), image.Size);
            }
        }
    }
}
