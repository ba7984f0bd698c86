/*
 * Links a target ID to the ID of the Ethernet port it uses. The parameterless constructor leaves
 * both null so the properties can be assigned afterwards.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwTarget
    {
        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get;
            set;
        }

        /// <summary>
        /// EthPortID
        /// </summary>
        public string EthPortID
        {
            get;
            set;
        }

        public HwTarget(string id, string ethPortID)
        {
            this.ID = id;
            this.EthPortID = ethPortID;
        }

        public HwTarget()
        {
        }
    }
}
