using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio
{
    /// <summary>
    /// Plugin activator can be used for providing custom initialization behaviour 
    /// </summary>
    [PluginActivatorAttribute]
    public sealed class CGalvorioPluginActivator : IStoragePluginActivator
    {
        /// <summary>
        /// Custom plugin behaviour
        /// </summary>
        /// <returns></returns>
        public IStoragePlugin CreateInstance()
        {
            // Every call returns the same shared plug-in instance, so the host never sees two
            // copies of its state.
            return CGalvorioPluginImpl.Instance;
        }
    }
}
