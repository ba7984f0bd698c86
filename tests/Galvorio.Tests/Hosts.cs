using System;
using System.Collections.Generic;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Galvorio.Tests
{
    // What the backup server hands the plug-in: the user's credentials, its logger and its hosts.
    internal sealed class Credentials : IStorageCredentials
    {
        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }

        public string Password { get; }
    }

    /// <summary>Keeps the plug-in's info messages.</summary>
    internal sealed class MessageLog : IStoragePluginLogger
    {
        /// <summary>
        /// Keeps only the format text and drops args, so tests match on the unformatted text.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        public void Message(string text, params object[] args) { Messages.Add(text); }

        public void Message(EStoragePluginLogLevels logLevels, string text, params object[] args) { Messages.Add(text); }

        /// <summary>
        /// Warnings, errors and exceptions are dropped.
        /// </summary>
        public void Warning(string text, params object[] args) { }

        public void Error(string text, params object[] args) { }

        public void Exception(Exception ex, string text, params object[] args) { }
    }

    internal sealed class IscsiHost : IISCSIHost
    {
        public string Name { get; set; } = "proxy01";

        public string[] IpAddresses { get; set; } = { "192.168.10.50" };

        /// <summary>
        /// Null unless a test sets it; tests that check initiators give each host its own IQN.
        /// </summary>
        public string IQN { get; set; }
    }

    internal sealed class FcAdapter : IFibreChannelAdapter
    {
        public string NodeWWN { get; set; }

        public string PortWWN { get; set; }
    }

    internal sealed class FcHost : IFibreChannelHost
    {
        /// <summary>
        /// The same name as the seeded FC host.
        /// </summary>
        public string Name { get; set; } = "esx-fc-01";

        /// <summary>The seeded FC host's healthy adapter, written with colons as a server may hand it.</summary>
        public IFibreChannelAdapter[] Adapters { get; set; } = { new FcAdapter { NodeWWN = "20:00:00:0e:1e:2a:3b:4c", PortWWN = "21:00:00:0e:1e:2a:3b:4c" } };
    }

    internal sealed class NfsHost : INFSHost
    {
        public string Name { get; set; } = "proxy01";

        /// <summary>
        /// Two addresses, so the export tests can check which one the share's auth client names.
        /// </summary>
        public string[] IpAddresses { get; set; } = { "192.168.30.7", "192.168.30.8" };
    }
}
