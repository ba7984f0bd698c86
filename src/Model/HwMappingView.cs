/*
 * A mapping view identified by name and ID. Its list of available host LUN IDs is not filled by
 * the constructor and is set separately by callers.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwMappingView
    {
        public int[] AvailableHostLUNIdList
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string ID
        {
            get;
            set;
        }

        public HwMappingView(string name, string id)
        {
            this.Name = name;
            this.ID = id;
        }
    }
}
