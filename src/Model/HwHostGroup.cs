/*
 * A host group identified by name and ID. The constructor's parameters share the property names,
 * so this. tells them apart.
 */
using Cyleno.Backup.PublicStoragePlugin.Interaction;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwHostGroup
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

        public HwHostGroup(string Name, string ID)
        {
            this.Name = Name;
            this.ID = ID;
        }
    }
}
