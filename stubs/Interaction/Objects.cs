// Stand-in for the backup server's interface assembly (not on this machine): the storage objects
// that the plug-in answers and the hosts that the server hands it, with the members that the
// plug-in's models implement and read.
namespace Cyleno.Backup.PublicStoragePlugin.Interaction
{
    public interface IStorageVolume
    {
        string Name { get; }
        string Id { get; }
        ulong Size { get; }
    }

    public interface IStorageLUN
    {
        string Name { get; }
        string Id { get; }
        ulong Size { get; }
        string SCSIUniqueId { get; }
        string VolumeId { get; }
    }

    public interface IStorageSnapshot
    {
        string Name { get; }
        string Id { get; }
        string Description { get; }
        System.DateTime CreationTimeUtc { get; }
        string VolumeId { get; }
    }

    public interface IStorageLUNSnapshot
    {
        string Name { get; }
        string Id { get; }
        string SCSIUniqueId { get; }
        string LunId { get; }
    }

    public interface IStorageLUNClone
    {
        string Name { get; }
        string Id { get; }
        string SCSIUniqueId { get; }
        string LunId { get; }
        string SnapshotId { get; }
    }

    public interface IStorageNFSExport
    {
        string[] IpAddresses { get; }
    }

    public interface IStorageNFSShare
    {
        string Name { get; }
        string Id { get; }
        string Path { get; }
        IStorageNFSExport Exports { get; }
        string VolumeId { get; }
    }

    public interface IStorageNFSShareSnapshot
    {
        string Name { get; }
        string Id { get; }
        string SnapshotSharePath { get; }
        string NFSShareId { get; }
    }

    public interface IStorageNFSShareClone
    {
        string Name { get; }
        string Id { get; }
        string CloneSharePath { get; }
        string NFSShareId { get; }
        string SnapshotId { get; }
    }

    public interface IStorageNFSSnapshotExport
    {
        string[] IpAddresses { get; }
        string SnapshotSharePath { get; }
    }

    public interface IStorageiSCSIExport
    {
        int LUNNumber { get; }
        string IPAddress { get; }
        string IQN { get; }
    }

    public interface IStorageFibreChannelExport
    {
        int LUNNumber { get; }
        string NodeWWN { get; }
        string PortWWN { get; }
    }

    public interface IStorageiSCSISnapshotExport
    {
        IStorageiSCSIExport[] Exports { get; }
        string SCSIUniqueId { get; }
    }

    public interface IStorageFibreChannelSnapshotExport
    {
        IStorageFibreChannelExport[] Exports { get; }
        string SCSIUniqueId { get; }
    }

    public interface IISCSITargetLUNsInfo
    {
        string[] ISCSITargetIPs { get; }
        string[] LunIds { get; }
    }

    public interface INFSTargetSharesInfo
    {
        string[] NFSTargetIPs { get; }
        string[] ShareIds { get; }
    }

    public interface IISCSIHost
    {
        string Name { get; }
        string[] IpAddresses { get; }
        string IQN { get; }
    }

    public interface IFibreChannelAdapter
    {
        string NodeWWN { get; }
        string PortWWN { get; }
    }

    public interface IFibreChannelHost
    {
        string Name { get; }
        IFibreChannelAdapter[] Adapters { get; }
    }

    public interface INFSHost
    {
        string Name { get; }
        string[] IpAddresses { get; }
    }
}
