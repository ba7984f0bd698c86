using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager manager = new ResourceManager("Cyleno.Backup.PublicStoragePlugin.Galvorio.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap plugin_16
        {
            get
            {
                object image = ResourceManager.GetObject("plugin_16", resourceCulture);
                return (Bitmap)image;
            }
        }

        internal static Bitmap plugin_64
        {
            get
            {
                object image = ResourceManager.GetObject("plugin_64", resourceCulture);
                return (Bitmap)image;
            }
        }

        internal static Bitmap snapshot_16
        {
            get
            {
                object image = ResourceManager.GetObject("snapshot_16", resourceCulture);
                return (Bitmap)image;
            }
        }

        internal static Bitmap storage_16
        {
            get
            {
                object image = ResourceManager.GetObject("storage_16", resourceCulture);
                return (Bitmap)image;
            }
        }

        internal static Bitmap volume_16
        {
            get
            {
                object image = ResourceManager.GetObject("volume_16", resourceCulture);
                return (Bitmap)image;
            }
        }
    }
}
