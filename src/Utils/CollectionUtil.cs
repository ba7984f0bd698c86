/*
 * Removes unwanted entries from lists in place: volumes, snapshots and NFS shares whose names
 * begin with "Cyleno_Bak_Restore", and FC ports whose type is not IniAndTar. Each method walks the
 * list by index and steps back one place after a removal, so no element is skipped. For [A,
 * Cyleno_Bak_Restore1, Cyleno_Bak_Restore2], removing the item at index 1 resets i to 0, and the
 * loop then checks index 1 again, where Restore2 now sits.
 */
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using System.Collections.Generic;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class CollectionUtil
    {
        /// <summary>
        /// Drops every volume whose name starts with "Cyleno_Bak_Restore", editing the list in
        /// place. Vol.Name must not be null, or StartsWith throws.
        /// </summary>
        public static void FilterVolumeListByName(List<HwVolume> list, IStoragePluginLogger _logger)
        {
            for (int i = 0; i < list.Count; i++)
            {
                HwVolume vol = list[i];
                if (vol.Name.StartsWith("Cyleno_Bak_Restore"))
                {
                    // Remove deletes the first element equal to vol; a false result is only logged
                    // and does not stop the loop.
                    bool result = list.Remove(vol);
                    i--;
                    if (!result)
                    {
                        _logger.Error("Galvorio_log: Remove the volume from the list failed");
                    }
                }
            }

        }

        /// <summary>
        /// Works like the volume filter, with the same requirement that Name is not null.
        /// </summary>
        public static void FilterSnapshotListByName(List<IStorageSnapshot> list, IStoragePluginLogger _logger)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IStorageSnapshot vol = list[i];
                if (vol.Name.StartsWith("Cyleno_Bak_Restore"))
                {
                    bool result = list.Remove(vol);
                    i--;
                    if (!result)
                    {
                        _logger.Error("Galvorio_log: Remove the snapshot from the list failed");
                    }
                }
            }
        }
        /// <summary>
        /// Works the same way for NFS shares.
        /// </summary>
        public static void FilterNfsShareListByName(List<IStorageNFSShare> list, IStoragePluginLogger _logger)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IStorageNFSShare vol = list[i];
                if (vol.Name.StartsWith("Cyleno_Bak_Restore"))
                {
                    bool result = list.Remove(vol);
                    i--;
                    if (!result)
                    {
                        _logger.Error("Galvorio_log: Remove the snapshot from the list failed");
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only ports whose PortType equals IniAndTar; PortType must not be null.
        /// </summary>
        public static void FilterFcPortByType(List<HwFcPort> list, IStoragePluginLogger _logger)
        {
            for (int i = 0; i < list.Count; i++)
            {
                HwFcPort port = list[i];
                if (!port.PortType.Equals(Model.Enum.HwPortType.IniAndTar))
                {
                    bool result = list.Remove(port);
                    i--;
                    if (!result)
                    {
                        _logger.Error("Galvorio_log: Remove the snapshot from the list failed");
                    }
                }
            }
        }

    }
}
