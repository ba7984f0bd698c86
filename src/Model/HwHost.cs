/*
 * A host on the array known only by its name and ID, both set through the constructor.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwHost
    {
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

        public HwHost(string name, string id)
        {
            this.Name = name;
            this.ID = id;
        }
    }
}
