/*
 * Loads a plug-in assembly named on the command line, picks its activator type, creates the
 * plug-in and prints its information. It then connects with the given host, port and credentials
 * and prints the storage name, OS version and protocols, and for each volume its LUNs, NFS shares
 * and snapshots. Credentials carries the user name and password, and ConsoleLogger is handed to
 * Connect as the plug-in's logger. The client is disposed when the using block ends, also when a
 * call throws.
 */
using System;
using System.Linq;
using System.Reflection;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace ExampleHost
{
    /// <summary>
    /// Does what the backup server does with the plug-in: loads it, shows its information, connects
    /// and browses the array.
    /// Usage: mono ExampleHost.exe PLUGIN_DLL HOST PORT USER PASSWORD
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Exactly five arguments are required; any other count prints usage to standard error
            // and exits with 2, unlike 0 on success.
            if (args.Length != 5)
            {
                Console.Error.WriteLine("Usage: ExampleHost.exe PLUGIN_DLL HOST PORT USER PASSWORD");
                return 2;
            }
            // The attribute must sit on the type itself (inherit is false) and the type must
            // implement IStoragePluginActivator; if several match, the first in GetTypes order
            // wins, and First throws if none does.
            Type activatorType = Assembly.LoadFrom(args[0]).GetTypes().First(t =>
                t.GetCustomAttributes(typeof(PluginActivatorAttribute), false).Length > 0 && typeof(IStoragePluginActivator).IsAssignableFrom(t));
            // Activator.CreateInstance needs a public parameterless constructor on the activator
            // type.
            IStoragePlugin plugin = ((IStoragePluginActivator)Activator.CreateInstance(activatorType)).CreateInstance();
            IStoragePluginInfo info = plugin.Info;
            Console.WriteLine("Plug-in: {0} {1} ({2}), storage type {3}, default port {4}", info.Name, info.PluginVersion, info.Id, info.StorageTypeName, info.DefaultPluginPort);
            Console.WriteLine("  " + info.Description);

            // A port that is not an integer makes int.Parse throw before any connection is tried.
            using (IStorageClient client = plugin.Connect(args[1], int.Parse(args[2]), new Credentials(args[3], args[4]), new ConsoleLogger()))
            {
                Console.WriteLine("Storage: {0}, OS version {1}, protocols {2}", client.GetStorageName(), client.GetStorageOsVersion(), client.GetSupportedProtocols());
                foreach (IStorageVolume volume in client.GetVolumes())
                {
                    Console.WriteLine("Volume {0} '{1}', {2} bytes", volume.Id, volume.Name, volume.Size);
                    // LUNs, NFS shares and snapshots are fetched by volume id, so each volume
                    // costs three further client calls.
                    foreach (IStorageLUN lun in client.GetLUNs(volume.Id))
                    {
                        Console.WriteLine("  LUN {0} '{1}', {2} bytes, SCSI id {3}", lun.Id, lun.Name, lun.Size, lun.SCSIUniqueId);
                    }
                    foreach (IStorageNFSShare share in client.GetNFSShares(volume.Id))
                    {
                        Console.WriteLine("  NFS share {0} '{1}' at {2}", share.Id, share.Name, string.Join(", ", share.Exports.IpAddresses.Select(ip => ip + ":" + share.Path)));
                    }
                    foreach (IStorageSnapshot snapshot in client.GetSnapshots(volume.Id))
                    {
                        // The "u" format prints the value as is, with a trailing Z, and converts
                        // no time zone.
                        Console.WriteLine("  Snapshot {0} '{1}', made {2:u}", snapshot.Id, snapshot.Name, snapshot.CreationTimeUtc);
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// The server's credentials: what its user typed.
    /// </summary>
    internal sealed class Credentials : IStorageCredentials
    {
        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }
    }

    /// <summary>
    /// The server's logger: warnings and errors go to the console; set GALVORIO_VERBOSE=1 to see every message.
    /// </summary>
    internal sealed class ConsoleLogger : IStoragePluginLogger
    {
        /// <summary>
        /// Read once when the class is first used; only the exact value "1" turns verbose output
        /// on.
        /// </summary>
        private static readonly bool Verbose = Environment.GetEnvironmentVariable("GALVORIO_VERBOSE") == "1";

        public void Message(string text, params object[] args)
        {
            // Plain messages are printed only in verbose mode; warnings and errors below always
            // print.
            if (Verbose)
            {
                Console.WriteLine("[message] " + text);
            }
        }

        public void Message(EStoragePluginLogLevels logLevels, string text, params object[] args)
        {
            if (Verbose)
            {
                Console.WriteLine("[" + logLevels + "] " + text);
            }
        }

        public void Warning(string text, params object[] args)
        {
            Console.WriteLine("[warning] " + text);
        }

        public void Error(string text, params object[] args)
        {
            Console.WriteLine("[error] " + text);
        }

        public void Exception(Exception ex, string text, params object[] args)
        {
            // Only the exception's message is written, without its type or stack trace.
            Console.WriteLine("[error] " + text + ": " + ex.Message);
        }
    }
}
