/*
 * Holds an authorized client's ID, name and parent ID. The constructor stores its arguments
 * unchanged, null included, and every property stays writable afterwards.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwAuthClient
    {
        public string ID { get; set; }
        public string name { get; set; }
        public string parentId { get; set; }


        public HwAuthClient(string id, string name, string parentId)
        {
            this.ID = id;
            this.name = name;
            this.parentId = parentId;
        }
    }
}
