using System;
using Cyleno.Backup.PublicStoragePlugin.Galvorio;
using System.Web.UI.WebControls;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio
{
    internal sealed class CGalvorioPluginImpl : IStoragePlugin
    {
        /// <summary>
        /// Lazy defers creating the plug-in until first use and makes that creation thread-safe by
        /// default.
        /// </summary>
        static readonly Lazy<CGalvorioPluginImpl> _instance = new Lazy<CGalvorioPluginImpl>(() => new CGalvorioPluginImpl());
        public static CGalvorioPluginImpl Instance
        {
            get
            {
                return _instance.Value;
            }
        }
        public IStoragePluginInfo Info { get; private set; }

        /// <summary>
        /// The constructor is private so Instance is the only way to obtain the plug-in.
        /// </summary>
        private CGalvorioPluginImpl()
        {
            Info = new GalvorioStoragePluginInfo();
        }

        /// <summary>
        /// Create and open a client. Called e.g when a new storage is added and the connection check is made via "Test Connection"
        /// </summary>
        /// <param name="hostName">User input host name (ip address)</param>
        /// <param name="port">User input port - by default it is GalvorioStoragePluginInfo.DefaultPluginPort</param>
        /// <param name="credentials">User input credentials</param>
        /// <param name="logger">Logger object. Should be user for logging data. The message will be shown in backup activity session log</param>
        /// <returns>Active connection</returns>
        public IStorageClient Connect(string hostName, int port, IStorageCredentials credentials, IStoragePluginLogger logger)
        {
            // Logged before the client is built so the session log shows the attempt even if the
            // constructor throws.
            logger.Message(EStoragePluginLogLevels.Verbose, "Galvorio_log: Start connecting to storage.");
            // Each call creates a new client; the port is used as given, and the default is only
            // what the host prefills.
            return new CGalvorioStorageClient(hostName, port, credentials, logger);
        }
        //测试用
        public void RunTest(IStorageClient client)
        {
            // Always throws; callers must not rely on this entry point.
            throw new NotSupportedException();
        }
    }
}
