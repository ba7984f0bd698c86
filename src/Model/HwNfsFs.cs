/*
 * File-system record with id, name, root path, size and clone details. The three-argument
 * constructor sets only id, name and root path.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwNfsFs
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string RootPath { get; set; }
        /// <summary>
        /// Stays 0 unless assigned after construction.
        /// </summary>
        public ulong Size { get; set; }

        /// <summary>
        /// False by default. Neither constructor sets it, nor splitProgress or SnapShotId.
        /// </summary>
        public bool IsCloneFs { get; set; }

        public string splitProgress { get; set; }
        public string SnapShotId { get; set; }

        public HwNfsFs(string id, string name, string rootPath)
        {
            this.ID = id;
            this.Name = name;
            this.RootPath = rootPath;
        }
        public HwNfsFs()
        {

        }

    }
}
