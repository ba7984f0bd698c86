// Stand-in for the backup server's interface assembly (not on this machine): the plug-in's entry
// points, its information, the server's logger and credentials, the protocol flags and the error
// type, with the members that the plug-in uses.
using System;
using System.Drawing;

namespace Cyleno.Backup.PublicStoragePlugin.Interaction
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginActivatorAttribute : Attribute
    {
    }

    public interface IStoragePluginActivator
    {
        IStoragePlugin CreateInstance();
    }

    public interface IStoragePlugin
    {
        IStoragePluginInfo Info { get; }
        IStorageClient Connect(string hostName, int port, IStorageCredentials credentials, IStoragePluginLogger logger);
        void RunTest(IStorageClient client);
    }

    public interface IStoragePluginInfo
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
        Version PluginVersion { get; }
        IStorageUIImages Images { get; }
        int DefaultPluginPort { get; }
        string StorageTypeName { get; }
    }

    public interface IStorageUIImages
    {
        Image PluginImage64 { get; }
        Image PluginImage16 { get; }
        Image StorageImage16 { get; }
        Image VolumeImage16 { get; }
        Image SnapshotImage16 { get; }
    }

    public interface IStorageCredentials
    {
        string Username { get; }
        string Password { get; }
    }

    public enum EStoragePluginLogLevels
    {
        Message,
        Normal,
        Info,
        slInfo,
        Verbose,
        Detailed,
        Debug,
        DebugAlways,
        TraceLevel,
        SPL_LOG_TRACE,
        SPLL_CloudPlugin
    }

    public interface IStoragePluginLogger
    {
        void Message(string text, params object[] args);
        void Message(EStoragePluginLogLevels logLevels, string text, params object[] args);
        void Warning(string text, params object[] args);
        void Error(string text, params object[] args);
        void Exception(Exception ex, string text, params object[] args);
    }

    [Flags]
    public enum EStorageProtocols
    {
        None = 0,
        ISCSI = 1,
        FibreChannel = 2,
        NFS = 4
    }

    public class CStorageException : Exception
    {
        public CStorageException(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
        }
    }
}
