/*
 * GalvorioStoragePluginInfo holds the fixed metadata the host reads about this plugin: an
 * identifier parsed from a constant string, display name, description, version, default port and
 * an images object. The constructor sets every value once, and the private setters keep them
 * unchanged afterwards. GalvorioStorageUIImages returns icons from the project's embedded
 * resources each time one of its properties is read.
 */
using System;
using System.Drawing;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio
{
    /// <summary>
    /// Short information about a plugin. It can be stored in a database or a file and used for keeping plugin metadata.
    /// </summary>
    internal sealed class GalvorioStoragePluginInfo : IStoragePluginInfo
    {
        private const string _pluginId = "{1DC51D4B-89E1-40F5-A771-3BF3A251BC19}";
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Version PluginVersion { get; private set; }
        public IStorageUIImages Images { get; private set; }
        public int DefaultPluginPort { get; private set; }
        /// <summary>
        /// Computed on each read rather than stored, and currently equal to Name.
        /// </summary>
        public string StorageTypeName { get { return "Galvorio"; } }

        public GalvorioStoragePluginInfo()
        {
            // Guid.Parse throws FormatException if the constant is malformed, which would fail
            // construction of the plugin singleton.
            Id = Guid.Parse(_pluginId);
            Name = "Galvorio";
            Description = "Adds Galvorio OceanStor Series storage devices. Fibre Channel (FC), iSCSI and NFS connectivity is supported.";
            PluginVersion = new Version(1, 0, 23, 0);
            Images = new GalvorioStorageUIImages();
            // Default port offered for the storage connection when the user does not supply
            // another.
            DefaultPluginPort = 8088;
        }
    }
    /// <summary>
    /// Supplies one 64-pixel plugin icon and four 16-pixel icons for plugin, storage, volume and
    /// snapshot views.
    /// </summary>
    internal sealed class GalvorioStorageUIImages : IStorageUIImages
    {

        public Image PluginImage64
        {
            get
            {
                return Galvorio.Properties.Resources.plugin_64;
            }
        }

        public Image PluginImage16
        {
            get
            {
                return Galvorio.Properties.Resources.plugin_16;
            }
        }

        public Image StorageImage16
        {
            get
            {
                return Galvorio.Properties.Resources.storage_16;
            }
        }

        public Image VolumeImage16
        {
            get
            {
                return Galvorio.Properties.Resources.volume_16;
            }
        }

        public Image SnapshotImage16
        {
            get
            {
                return Galvorio.Properties.Resources.snapshot_16;
            }
        }

    }
}
