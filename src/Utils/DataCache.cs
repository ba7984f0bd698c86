/*
 * Process-wide caches held in static fields, shared by every caller. They are plain Dictionary
 * objects, with no locking of their own.
 */
using System.Collections.Generic;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class DataCache
    {
        /// <summary>
        ///  Store the volume list information by device ID 
        /// </summary>
        public static Dictionary<string, List<HwVolume>> VolumeByDevice
                = new Dictionary<string, List<HwVolume>>();

        public static Dictionary<string, HwNFSExport> NfsExportByDevice
                = new Dictionary<string, HwNFSExport>();

    }
}
