// Stand-in for the backup server's interface assembly (not on this machine): the client interface
// that the server calls, written from the plug-in's CGalvorioStorageClient.
using System;
using System.Collections.Generic;

namespace Cyleno.Backup.PublicStoragePlugin.Interaction
{
    public interface IStorageClient : IDisposable
    {
        string GetStorageName();
        EStorageProtocols GetSupportedProtocols();
        IEnumerable<IStorageVolume> GetVolumes();
        IStorageVolume GetVolume(string volumeId);
        IEnumerable<IStorageLUN> GetLUNs(string volumeId);
        IStorageLUN GetLUN(string lunId);
        IEnumerable<IStorageNFSShare> GetNFSShares(string volumeId);
        IStorageNFSShare GetNFSShare(string nfsShareId);
        IEnumerable<IStorageSnapshot> GetSnapshots(string volumeId);
        IStorageSnapshot GetSnapshot(string snapshotId);
        IISCSITargetLUNsInfo[] GetiSCSILUNsTargetInfo();
        INFSTargetSharesInfo[] GetNFSSharesTargetInfo();
        IStorageLUN[] GetLUNsAccessibleByFcHost(IFibreChannelHost fcHost);
        IStorageiSCSISnapshotExport ExportLUNSnapshot(string snapshotId, string lunId, IISCSIHost iscsiHost);
        void UnexportLUNSnapshot(string snapshotId, string lunId, IISCSIHost iscsiHost);
        IStorageFibreChannelSnapshotExport ExportLUNSnapshot(string snapshotId, string lunId, IFibreChannelHost fcHost, IEnumerable<int> occupiedLunNumbers);
        void UnexportLUNSnapshot(string snapshotId, string lunId, IFibreChannelHost fcHost);
        IStorageNFSSnapshotExport ExportNFSShareSnapshot(string snapshotId, string nfsShareId, INFSHost nfsHost);
        void UnexportNFSShareSnapshot(string snapshotId, string nfsShareId, INFSHost nfsHost);
        IStorageLUNSnapshot CreateBackupLUNSnapshot(IStorageLUN storageLun, string backupJobName);
        void DeleteBackupLUNSnapshot(string lunSnapshotId);
        IStorageiSCSIExport[] ExportBackupLUNSnapshot(string storageLunSnapshotId, IISCSIHost iscsiHost);
        void UnexportBackupLUNSnapshot(string lunSnapshotId, IISCSIHost iscsiHost);
        IStorageFibreChannelExport[] ExportBackupLUNSnapshot(string storageLunSnapshotId, IFibreChannelHost fcHost, IEnumerable<int> occupiedLunNumbers);
        void UnexportBackupLUNSnapshot(string lunSnapshotId, IFibreChannelHost fcHost);
        IStorageNFSShareSnapshot CreateBackupNFSShareSnapshot(IStorageNFSShare nfsShare, string backupJobName);
        void DeleteBackupNFSShareSnapshot(string nfsShareSnapshotId);
        IStorageNFSExport ExportBackupNFSShareSnapshot(string nfsShareSnapshotId, INFSHost nfsHost);
        void UnexportBackupNFSShareSnapshot(string nfsShareSnapshotId, INFSHost nfsHost);
        IStorageLUNClone CreateRestoreLUNSnapshotClone(string snapshotId, string lunId);
        void DeleteRestoreLUNSnapshotClone(string lunCloneId);
        IStorageiSCSIExport[] ExportRestoreLUNSnapshotClone(string lunCloneId, IISCSIHost iscsiHost);
        void UnexportRestoreLUNSnapshotClone(string lunCloneId, IISCSIHost iscsiHost);
        IStorageFibreChannelExport[] ExportRestoreLUNSnapshotClone(string lunCloneId, IFibreChannelHost fcHost);
        void UnexportRestoreLUNSnapshotClone(string lunCloneId, IFibreChannelHost fcHost);
        IStorageNFSShareClone CreateRestoreNFSShareClone(string snapshotId, string shareId);
        void DeleteRestoreNFSShareClone(string nfsShareCloneId);
        IStorageNFSExport ExportRestoreNFSShareClone(string nfsShareCloneId, INFSHost nfsHost);
        void UnexportRestoreNFSShareClone(string nfsShareCloneId, INFSHost nfsHost);
        IStorageSnapshot CreateVolumeSnapshot(string volumeId, string snapshotName, string snapshotDescription);
        void DeleteVolumeSnapshot(string volumeId, string snapshotId);
        IStorageSnapshot CreateProductionSnapshot(string volumeId, string backupJobName);
        void DeleteProductionSnapshot(string volumeId, string snapshotId);
        void DeleteTempStorageInfrastructure();
        IStorageLUN[] GetLUNsThatMayBeAccessedByFcHost(IFibreChannelHost fcHost);
        IStorageLUN[] GetLUNsThatMayBeAccessedByIScsiHost(IISCSIHost iscsiHost);
        IEnumerable<IStorageSnapshot> GetProductionSnapshots(string volumeId);
        string GetStorageOsVersion();
        void RunInternalTest();
        void ValidateSnapshotName(string volumeId, string snapshotName);
        IStorageLUNClone GetLunClone(string lunCloneId);
        IStorageNFSShareClone GetNfsShareClone(string nfsShareCloneId);
    }
}
