/*
 * Connects the backup plugin's IStorageClient contract to one Galvorio storage array. It lists
 * volumes, LUNs, NFS shares and snapshots, creates and deletes backup, restore and production
 * snapshots and clones, exports them to iSCSI, Fibre Channel or NFS hosts, and removes leftovers
 * by name prefix. Each operation fetches a service from SingletonContainer and passes it the one
 * CGalvorioRESTClient built in the constructor, together with the host name and port. Volume ids
 * carry a "lun_" or "nfs_" prefix that picks the service, and NFS share snapshot ids join a
 * snapshot id and a share id with "|". Most methods log the full exception and rethrow it as a
 * CStorageException carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cyleno.Backup.PublicStoragePlugin.Client.Cases.GalvorioUT.util;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Service;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio
{
    /// <summary>
    /// Provides operations with Galvorio Storage
    /// </summary>
    internal sealed class CGalvorioStorageClient : IStorageClient
    {
        /// <summary>
        /// Passed with _port to every service call below. It is also the key for the REST client's
        /// tokenSnForDevices lookups of vstoreId and deviceId, so all of them refer to the same
        /// array.
        /// </summary>
        private readonly string _hostName;
        private readonly int _port;
        private readonly IStorageCredentials _credentials;
        private readonly IStoragePluginLogger _logger;
        /// <summary>
        /// Created once in the constructor and shared by all operations. Dispose disposes it and
        /// sets it to null, after which the other methods hand null to the services.
        /// </summary>
        private CGalvorioRESTClient _client;
        private string _deviceId;
        /// <summary>
        /// Static, so a single dictionary is shared by every instance of this class in the process.
        /// </summary>
        public static Dictionary<String, Boolean> isFsSnapPathVisible = new Dictionary<string, bool>();
        /// <summary>
        /// Initializes a new CGalvorioStorageClient instance.
        /// </summary>
        /// <param name="hostName">Storage host name.</param>
        /// <param name="port">Storage port.</param>
        /// <param name="credentials">Credentials object.</param>
        public CGalvorioStorageClient(string hostName, int port, IStorageCredentials credentials, IStoragePluginLogger logger)
        {
            _hostName = hostName;
            _port = port;
            _credentials = credentials;
            _logger = logger;

            // "Connecting" is logged before the REST client is built and "Connected" only after
            // its constructor returns. A log that shows the first message without the second
            // therefore points at a failure while constructing CGalvorioRESTClient.
            _logger.Message(EStoragePluginLogLevels.Normal, String.Format("Galvorio_log: Connecting to storage '{0}:{1}'", hostName, port));
            _client = new CGalvorioRESTClient(hostName, port, credentials, logger);

            _logger.Message(EStoragePluginLogLevels.Normal, String.Format("Galvorio_log: Connected to storage '{0}:{1}'", hostName, port));
            // The device id is looked up in the REST client's per-host table under the same host
            // name the client was built with.
            _deviceId = _client.tokenSnForDevices[_hostName]["deviceId"].ToString();

        }

        /// <summary>
        /// Provides the storage name.
        /// </summary>
        public String GetStorageName()
        {
            // Resolving the storage name is left to HostService. Nothing is caught here, so
            // whatever the service throws reaches the caller without being wrapped.
            return SingletonContainer.Instance().getSingleton<HostService>(_logger).GetStorageName(this._client, _hostName, _port);
        }

        /// <summary>
        /// Provides supported storage protocols.
        /// </summary>
        public EStorageProtocols GetSupportedProtocols()
        {
            String vstroreId = _client.tokenSnForDevices[_hostName]["vstoreId"];

            // Starts as None, and each probe below ORs in at most one flag, so the result is their
            // union. For example, two iSCSI initiators, an FC probe that throws, and NFS with
            // clone support give ISCSI | NFS.
            EStorageProtocols protocols = EStorageProtocols.None;

            //Check if support iSCSI
            try
            {
                // The iSCSI flag needs a positive initiator count. A count of zero leaves it unset
                // without raising an error.
                int iscsiInitCount = SingletonContainer.Instance().getSingleton<ISCSIService>(_logger).GetIScsiInitCount(this._client, _hostName, _port);
                if (iscsiInitCount > 0) {
                    protocols |= EStorageProtocols.ISCSI;
                }

            }
            catch (Exception ex) {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Not support iScsi " + ex.Message);
                // Only the credential error is rethrown, matched by substring on the exception
                // message. Any other failure falls through, so the FC and NFS probes still run and
                // iSCSI simply stays unset.
                if (ex.Message.Contains("The user name or password is incorrect."))
                {
                    throw new Interaction.CStorageException("The user name or password is incorrect.");
                }
            }

            //Check if support FC
            try
            {
                // Follows the same rule as iSCSI: the FC flag is set only for a positive FC
                // initiator count, and non-credential failures only log.
                int fcCount = SingletonContainer.Instance().getSingleton<FibreChannelService>(_logger).GetFcInitCount(this._client, _hostName, _port);
                if (fcCount > 0) {
                    protocols |= EStorageProtocols.FibreChannel;
                }
            }
            catch (Exception ex) {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Not support FC " + ex.Message);
                if (ex.Message.Contains("The user name or password is incorrect."))
                {
                    throw new Interaction.CStorageException("The user name or password is incorrect.");
                }
            }

            try
            {
                // NFS counts only when the array supports both plain NFS and NFS clones. The &&
                // skips the clone check when plain NFS support is false.
                if (SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).checkIfSupportNfs(this._client, _hostName, _port) && 
                    SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).checkIfSupportNfsClone(this._client, _hostName, _port))
                {
                    protocols |= EStorageProtocols.NFS;
                }
            }
            catch (Exception ex) {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Not support NFS " + ex.Message);
                if (ex.Message.Contains("The user name or password is incorrect."))
                {
                    throw new Interaction.CStorageException("The user name or password is incorrect.");
                }
            }

            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The supported protocols are : " + protocols.ToString());
            // An array with no usable protocol is rejected here. Because GetVolumes calls this
            // method first, GetVolumes then fails as well.
            if (protocols == EStorageProtocols.None) 
            {
                throw new Interaction.CStorageException("No supported protocols.");
            }
            return protocols;

        }

        /// <summary>
        /// Provides volumes list.
        /// </summary>
        public IEnumerable<IStorageVolume> GetVolumes()
        {
            // Called outside the try, so its CStorageException (no protocols, or wrong user name
            // or password) reaches the caller directly instead of being rewrapped by the catch
            // below.
            var protocols = this.GetSupportedProtocols();
            var volumeList = new List<HwVolume>();

            try
            {
                var lunVolumeList = SingletonContainer.Instance().getSingleton<VolumeService>(_logger).getAllLunVolumesList(this._client, _hostName, _port);
                // FilterVolumeListByName is called for its effect on lunVolumeList, and its return
                // value is not used. The size logged next is taken from the list as it stands
                // after the call.
                CollectionUtil.FilterVolumeListByName(lunVolumeList, _logger);
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: LUN volume list size begin filter : " + lunVolumeList.Count.ToString());
                // When the connection's vstoreId is "" or "0", only volumes whose vStoreId is also
                // "" or "0" are kept, empty ones first and then "0" ones. Any other connection
                // vstoreId keeps the whole list. For volumes with vStoreIds "0", "" and "3",
                // vstoreId "0" keeps two of them and vstoreId "3" keeps all three.
                if ((this._client.tokenSnForDevices[_hostName]["vstoreId"].Equals("")) || (this._client.tokenSnForDevices[_hostName]["vstoreId"].Equals("0")))
                {
                    volumeList.AddRange(lunVolumeList.Where(s => s.vStoreId.Equals("")));
                    volumeList.AddRange(lunVolumeList.Where(s => s.vStoreId.Equals("0")));
                }
                else
                {
                    volumeList.AddRange(lunVolumeList);
                }
                
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: LUN volume list size after filter : " + volumeList.Count.ToString());

                // A flags enum's ToString joins the set names with commas, for example "ISCSI,
                // NFS". This check therefore asks whether the NFS flag is set, and NFS volumes are
                // fetched only then.
                if (protocols.ToString().Contains("NFS"))
                {
                    var nfsVolumesList = SingletonContainer.Instance().getSingleton<VolumeService>(_logger).getAllNfsVolumesList(this._client, _hostName, _port);
                    CollectionUtil.FilterVolumeListByName(nfsVolumesList, _logger);
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: NFS volume list size begin filter : " + nfsVolumesList.Count.ToString());
                    
                    // NFS volumes pass through the same vstore rule as LUNs and are appended after
                    // all LUN entries.
                    if ((this._client.tokenSnForDevices[_hostName]["vstoreId"].Equals("")) || (this._client.tokenSnForDevices[_hostName]["vstoreId"].Equals("0")))
                    {
                        volumeList.AddRange(nfsVolumesList.Where(s => s.vStoreId.Equals("")));
                        volumeList.AddRange(nfsVolumesList.Where(s => s.vStoreId.Equals("0")));
                    }
                    else
                    {
                        volumeList.AddRange(nfsVolumesList);
                    }
                }
                
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The final size of volume list is : " + volumeList.Count.ToString());
                
            }
            catch (Exception ex) {
                // Any failure while listing is logged with its full text, including the stack, and
                // rethrown as a CStorageException holding only the message.
                _logger.Error("Galvorio_log: Get volume list failed with error : " + ex.ToString());
                throw new Interaction.CStorageException(ex.Message);
            }

            return volumeList;
        }

        /// <summary>
        /// Provides volume by its identifier.
        /// </summary>
        /// <param name="volumeId">Storage volume identifier.</param>
        public IStorageVolume GetVolume(String volumeId)
        {
            // The id is handed over unchanged, with its prefix, and no failure is caught here.
            return SingletonContainer.Instance().getSingleton<VolumeService>(_logger).getVolumeByVolumeId(this._client, _hostName, _port, volumeId);
        }


        /// <summary>
        /// Provides luns information by its volume identifier.
        /// </summary>
        /// <param name="volumeId">Storage volume identifier.</param>
        public IEnumerable<IStorageLUN> GetLUNs(String volumeId)
        {
            List<IStorageLUN> luns = new List<IStorageLUN>();
            // Only "lun_" ids hold LUNs. Replace strips every occurrence of "lun_", not just the
            // leading one, so "lun_12" becomes "12".
            if (volumeId.StartsWith("lun_"))
            {
                HwLun lun = SingletonContainer.Instance().getSingleton<LunService>(_logger).GetLunById(this._client, _hostName, _port, volumeId.Replace("lun_", ""));
                // A null lookup result leaves the list empty rather than adding a null entry.
                if (lun != null)
                {
                    luns.Add(lun);
                }
            }
            //for nfs the return type will be empty
            return luns;
        }

        /// <summary>
        /// Provides LUN by its identifier.
        /// </summary>
        /// <param name="lunId">Storage LUN identifier.</param>
        public IStorageLUN GetLUN(String lunId)
        {
            HwLun lun = null;
            try
            {
                // The id is passed as given, with no "lun_" stripping, unlike GetLUNs.
                lun = SingletonContainer.Instance().getSingleton<LunService>(_logger).GetLunById(this._client, _hostName, _port, lunId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get lun failed with error : " + e.ToString());
                throw new Interaction.CStorageException("GetLUN failed with error " + e.Message);
            }
            return lun;
        }

        /// <summary>
        /// Provides nfsshare information by its volume identifier
        /// </summary>
        /// <param name="volumeId"></param>
        /// <returns></returns>
        public IEnumerable<IStorageNFSShare> GetNFSShares(String volumeId)
        {
            List<IStorageNFSShare> nfsShares = new List<IStorageNFSShare>();
            if (volumeId.StartsWith("nfs_"))
            {
                //get device level NFS export
                HwNFSExport nfsExport;
                try
                {
                    // The device-level NFS export is fetched first because GetNfsShareListByFs
                    // takes it as an argument. The file system id is the volume id with "nfs_"
                    // removed, so "nfs_7" gives "7".
                    nfsExport = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(_client, _hostName, _port);
                    nfsShares = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareListByFs(_client, _hostName, _port, volumeId.Replace("nfs_", ""), nfsExport).ConvertAll(input => (IStorageNFSShare)input);

                }
                catch (Exception e) {
                    _logger.Error("Galvorio_log: Failed get the nfs share list." + e.ToString());
                    throw new Interaction.CStorageException("Failed get the nfs share list.");
                }

                //filter out the special nfs shares
                CollectionUtil.FilterNfsShareListByName(nfsShares, _logger);
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Filtered nfs share list size : " + nfsShares.Count.ToString());
            }


            //for debug
            foreach (IStorageNFSShare nsg in nfsShares)
            {
                // Each returned share is dumped through ReflectUtil at Normal level. For ids
                // without "nfs_" the list is empty and nothing is logged.
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log:----------return info------------" + ReflectUtil.getObjectPropertyInfo(nsg));
            }
            return nfsShares;
        }

        /// <summary>
        /// Provides nfs share by its identifier.
        /// </summary>
        /// <param name="nfsShareId">nfs share identifier.</param>
        public IStorageNFSShare GetNFSShare(string nfsShareId)
        {
            HwNFSShare nfsshare = null;
            try
            {
                nfsshare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(this._client, _hostName, _port, nfsShareId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get nfs share failed with error : " + e.ToString());
                throw new Interaction.CStorageException("GetNFSShares failed with error " + e.Message);
            }
            return nfsshare;
        }

        /// <summary>
        /// Provides snapshots of the specified volume.
        /// </summary>
        /// <param name="volumeId">Storage volume identifier.</param>
        public IEnumerable<IStorageSnapshot> GetSnapshots(String volumeId)
        {
            List<IStorageSnapshot> snapshots = new List<IStorageSnapshot>();
            if (volumeId.StartsWith("lun_"))
            {
                // Snapshots whose names start with "HwCylenoBackup", the prefix given to the
                // temporary snapshots made by CreateBackupLUNSnapshot and
                // CreateBackupNFSShareSnapshot, are dropped before the name filter runs, so they
                // never appear in this listing.
                List<IStorageSnapshot> snapshotList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotsList(this._client, _hostName, _port, volumeId.Replace("lun_","")).
                    ConvertAll(input => (IStorageSnapshot)input).Where(s => !s.Name.StartsWith("HwCylenoBackup")).ToList();
                CollectionUtil.FilterSnapshotListByName(snapshotList, _logger);
                // The size is logged only when at least one snapshot survives both filters.
                if (snapshotList.Count > 0)
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Filtered snapshot list size : " + snapshotList.Count.ToString() + " from lun id : " + volumeId);
                }
                if (snapshotList != null)
                {
                    snapshots.AddRange(snapshotList);
                }
                
            }
            else if (volumeId.StartsWith("nfs_"))
            {
                // Mirrors the LUN branch on the file system id. Volume ids with neither prefix
                // call no service and return an empty list.
                List<IStorageSnapshot> snapshotList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).getNfsSnapshotsListByFsId(this._client, _hostName, _port, volumeId.Replace("nfs_", "")).
                    ConvertAll(input => (IStorageSnapshot)input).Where(s => !s.Name.StartsWith("HwCylenoBackup")).ToList();
                CollectionUtil.FilterSnapshotListByName(snapshotList, _logger);
                if (snapshotList.Count > 0)
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Filtered snapshot list size : " + snapshotList.Count.ToString() + " from nfs id : " + volumeId);
                }


                if (snapshotList != null)
                {
                    snapshots.AddRange(snapshotList);
                }
            }
            return snapshots;
        }

        /// <summary>
        /// Provides snapshot by its identifier.
        /// </summary>
        /// <param name="snapshotId">Storage snapshot identifier.</param>
        public IStorageSnapshot GetSnapshot(String snapshotId)
        {
            IStorageSnapshot snapshot = null;
            // Only ids beginning "lun_snap_" go to the LUN snapshot lookup; every other id goes to
            // NfsFsService. The full id, prefix included, is passed in both cases.
            if (snapshotId.StartsWith("lun_snap_"))
            {
                snapshot = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(this._client, _hostName, _port, snapshotId);
            }
            else
            {
                snapshot = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNfsSnapshotBySnapId(this._client, _hostName, _port, snapshotId);
            }
            
            return snapshot;
        }

        /// <summary>
        /// Provides iSCSI target and LUNs information
        /// </summary>
        public IISCSITargetLUNsInfo[] GetiSCSILUNsTargetInfo()
        {
            List<IISCSITargetLUNsInfo> iscsiPathAndLuns = null;

            try
            {
                // All iSCSI target paths and their LUNs come from HostService in one call and are
                // cast one by one to the interface type. If the call throws, the error is logged
                // and rewrapped.
                iscsiPathAndLuns = SingletonContainer.Instance().getSingleton<HostService>(_logger).getAllIScsiPathAndLunsInfo(
                    _client, _hostName, _port).ConvertAll(input => (IISCSITargetLUNsInfo)input);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: GetiSCSILUNsTargetInfo failed with error " + e.ToString());
                throw new Interaction.CStorageException("GetiSCSILUNsTargetInfo failed with error " + e.Message);
            }
            return iscsiPathAndLuns.ToArray();
        }

        /// <summary>
        /// On success, returns exactly one entry: the device export's IP addresses paired with the
        /// ids of every NFS share it lists. A null share list gives an empty ShareIds array rather
        /// than an error.
        /// </summary>
        public INFSTargetSharesInfo[] GetNFSSharesTargetInfo()
        {
            List<INFSTargetSharesInfo> nfstargetInfo = new List<INFSTargetSharesInfo>();
            try {

                HwNFSTargetSharesInfo hwNfsInfo = new HwNFSTargetSharesInfo();
                List<String> hwNfsShareIds = new List<string>();
                HwNFSExport nfsExport = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(_client, _hostName, _port);
                List<HwNFSShare> nfsshareLists = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetAllNfsShares(this._client, _hostName, _port, nfsExport);
                if (nfsshareLists != null) {
                    foreach (HwNFSShare hwNfsNsshare in nfsshareLists) {
                        hwNfsShareIds.Add(hwNfsNsshare.Id);
                    }
                }
                hwNfsInfo.NFSTargetIPs = nfsExport.IpAddresses;
                hwNfsInfo.ShareIds = hwNfsShareIds.ToArray();
                nfstargetInfo.Add(hwNfsInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Galvorio_log: GetNFSSharesTargetInfo failed with error " + ex.ToString());
                throw new Interaction.CStorageException("GetNFSSharesTargetInfo failed with error " + ex.Message);
            }
            return nfstargetInfo.ToArray();
        }


        /// <summary>
        /// Provides allowed LUNs information for a specific FC host
        /// </summary>
        public IStorageLUN[] GetLUNsAccessibleByFcHost(IFibreChannelHost fcHost)
        {
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ****************** get fc host id : " + fcHost.Name);

            List<IStorageLUN> luns = null;
            try
            {
                // The array's host id of the FC host is found from its adapters' WWPNs.
                var hwHost = SingletonContainer.Instance().getSingleton<HostService>(_logger).getHostIdByFcWWPN(this._client, _hostName, _port,
                    new HwFcHost(fcHost).Adapters);
                // Item1 of the matched host is its host id. When no host matches the adapters,
                // hwHost is null, and ?. passes a null host id on to GetLunByFcPortAndHostId.
                luns = SingletonContainer.Instance().getSingleton<FibreChannelService>(_logger).GetLunByFcPortAndHostId(this._client, _hostName, _port, hwHost?.Item1).ConvertAll(input => (IStorageLUN)input);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: GetLUNsAccessibleByFcHost failed with error " + e.ToString());
                throw new Interaction.CStorageException("GetLUNsAccessibleByFcHost failed with error " + e.Message);
            }
            // luns cannot be null here: a null service result makes ConvertAll throw inside the
            // try, and that ends in the catch.
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ****************** get lun list size : " + luns.Count.ToString());
            return luns.ToArray();
        }

        /// <summary>
        /// Wraps the iSCSI host in HwISCSIHost and uses the service's "Rescan" export path, unlike
        /// the backup and restore exports further down, which call GetIScsiSnapshotExport.
        /// </summary>
        public IStorageiSCSISnapshotExport ExportLUNSnapshot(String snapshotId, String lunId, IISCSIHost iscsiHost)
        {
            HwIScsiSnapshotExport export = null;
            try
            {

                HwISCSIHost newHwIscsiHost = new HwISCSIHost(iscsiHost);
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetRescanIScsiSnapshotExport(this._client, _hostName, _port,
                            snapshotId, lunId, newHwIscsiHost);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: ExportLUNSnapshot failed with error " + e.ToString());
                throw new Interaction.CStorageException("ExportLUNSnapshot failed with error " + e.Message);
            }
            //for debug
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log:----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
            return export;
        }

        public void UnexportLUNSnapshot(String snapshotId, String lunId, IISCSIHost iscsiHost)
        {
            try
            {
                // Unmapping is keyed by the snapshot and LUN ids, with null as the last argument.
                // The iscsiHost parameter is not passed on.
                SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapRescanIscsiSnapshot(this._client, _hostName, _port,
                    snapshotId, lunId, null);
                _logger.Message(EStoragePluginLogLevels.Normal, String.Format("Unexport the snapshot {0} fininshed！", snapshotId));
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: UnexportLUNSnapshot failed with error " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

        }

        /// <summary>
        /// Same pattern as the iSCSI overload, except that the FC host is wrapped in HwFcHost and
        /// the caller's occupied LUN numbers are passed through unchanged.
        /// </summary>
        public IStorageFibreChannelSnapshotExport ExportLUNSnapshot(String snapshotId, String lunId, IFibreChannelHost fcHost, IEnumerable<int> occupiedLunNumbers)
        {
            HwFcSnapshotExport export = null;
            try
            {
                HwFcHost newHwFcHost = new HwFcHost(fcHost);
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetRescanFcSnapshotExport(this._client, _hostName, _port,
                          newHwFcHost, snapshotId, lunId, occupiedLunNumbers);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export fc snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException("Export fc snapshot failed with error : " + e.Message);
            }
            //for debug
            _logger.Message("----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
            return export;
        }

        public void UnexportLUNSnapshot(String snapshotId, String lunId, IFibreChannelHost fcHost)
        {
            try
            {
                // As in the iSCSI overload, unmapping goes by snapshot and LUN ids with null as
                // the last argument, and fcHost is not passed.
                SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapRescanFCSnapshot(this._client, _hostName, _port,
                    snapshotId, lunId, null);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport fc snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
        }

        public IStorageNFSSnapshotExport ExportNFSShareSnapshot(String snapshotId, String nfsShareId, INFSHost nfsHost)
        {
            HwNFSSnapshotExport nfsSnapshotExport = null;
            try {
                // The device export is fetched here only for its IpAddresses. Those go to
                // GetNFSSnapshotExportByShareId together with the snapshot id, the share id and
                // the requesting host.
                HwNFSExport nfsExport = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(_client, _hostName, _port);
                    
                nfsSnapshotExport = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNFSSnapshotExportByShareId(this._client, _hostName, _port,
                    snapshotId, nfsShareId, nfsExport.IpAddresses, nfsHost);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export nfs share snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            //for debug 
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log:----------return info------------" + ReflectUtil.getObjectPropertyInfo(nfsSnapshotExport));
            return nfsSnapshotExport;
        }

        public void UnexportNFSShareSnapshot(String snapshotId, String nfsShareId, INFSHost nfsHost)
        {
            // Unexporting goes by share id and host only; snapshotId is not passed to the service.
            try
            {
                // No need to filter FS id
                SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).UnexportNfsSnapshotByShareId(
                    this._client, _hostName, _port, nfsShareId, nfsHost);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport nfs share snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
        }

        public IStorageLUNSnapshot CreateBackupLUNSnapshot(IStorageLUN storageLun, String backupJobName)
        {
            HwLunSnapshot lunSnap = null;
            try
            {
                // Snapshot names are capped at 31 characters. "HwCylenoBackup_" is 15 characters
                // and the dash-free GUID is 32 hex digits, so the 47-character string is cut to
                // the prefix plus the first 16 GUID digits. Without Substring the name would be
                // longer than the 31 that ValidateSnapshotName accepts.
                String snapshotName = String.Format("HwCylenoBackup_{0}", Guid.NewGuid().ToString().Replace("-", "")).Trim().Substring(0, 31);

                // Created on storageLun.Id with an empty description and true as the final
                // argument. backupJobName plays no part in the name.
                lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateLunSnapshot(this._client, _hostName, _port,
                                     storageLun.Id, snapshotName, "", true);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: LUN napshot create failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            return lunSnap;
        }

        public void DeleteBackupLUNSnapshot(String lunSnapshotId)
        {
            try
            {
                // Deletes by the snapshot id as given. The success message below is reached only
                // when this call returns, because a failure throws out of the catch first.
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteLunSnapshot(
                    this._client, _hostName, _port, lunSnapshotId);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: LUN snapshot delete failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Delete backup lun snapshot " + lunSnapshotId);
        }



        public IStorageiSCSIExport[] ExportBackupLUNSnapshot(String storageLunSnapshotId, IISCSIHost iscsiHost)
        {
            // iscsiHost.IQN is read for this log line before the try, so a null host throws
            // NullReferenceException unwrapped.
            _logger.Message(EStoragePluginLogLevels.Normal, String.Format("Galvorio_log: ExportBackupLUNSnapshot lunSnapshotId : {0}, iscsiHost : {1}", storageLunSnapshotId, iscsiHost.IQN));

            //prepare for the volume copy
            HwIScsiSnapshotExport export = null;
            try
            {
                // The snapshot is looked up only to learn its parent LUN id, which the export call
                // needs alongside the snapshot id.
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                    this._client, _hostName, _port, storageLunSnapshotId);
                String parentLunId = lunSnap.LunId;

                HwISCSIHost newHwIscsiHost = new HwISCSIHost(iscsiHost);
                // Backup exports set the host's OS type to Windows, while
                // ExportRestoreLUNSnapshotClone sets VMware_ESX, so the two paths pass different
                // OS types to LunGroupService.
                newHwIscsiHost.OS = HwOSType.Windows;
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetIScsiSnapshotExport(this._client, _hostName, _port,
                            storageLunSnapshotId, parentLunId, newHwIscsiHost);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export backup lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            //for debug
            if (export != null) {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
                return export.Exports;
            }
            return null;

        }

        public void UnexportBackupLUNSnapshot(String lunSnapshotId, IISCSIHost iscsiHost)
        {
            _logger.Message(EStoragePluginLogLevels.Normal, String.Format("Galvorio_log: UnexportBackupLUNSnapshot lunSnapshotId : {0}, iscsiHost : {1}", lunSnapshotId, iscsiHost.IQN));
            try
            {
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                    this._client, _hostName, _port, lunSnapshotId);
                var parentLunId = lunSnap.LunId;
                // Unmapping needs the parent LUN id. When the looked-up snapshot has a null or
                // empty LunId, nothing is unmapped and no error is raised, yet the success message
                // below is still logged.
                if (parentLunId != null && !parentLunId.Equals("")) {
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapIScsiSnapshotFromiscsiHost(
                        this._client, _hostName, _port, lunSnapshotId, parentLunId, iscsiHost, null);
                }
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport iscsi backup lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Unexport iscsi backup lun snapshot " + lunSnapshotId);
        }

        public IStorageFibreChannelExport[] ExportBackupLUNSnapshot(String storageLunSnapshotId, IFibreChannelHost fcHost, IEnumerable<int> occupiedLunNumbers)
        {
            //prepare the volume copy
            HwFcSnapshotExport export = null;
            try
            {
                // Follows the iSCSI backup export, but leaves the OS type as HwFcHost sets it and
                // forwards occupiedLunNumbers.
                var lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(this._client,
                    _hostName, _port, storageLunSnapshotId);
                var parentLunId = lunSnap.LunId;

                HwFcHost newHwFcHost = new HwFcHost(fcHost);
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetFcSnapshotExport(this._client, _hostName, _port,
                          newHwFcHost, storageLunSnapshotId, parentLunId, occupiedLunNumbers);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export fc snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            //for debug
            if (export != null)
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
                return export.Exports;
            }
            return null;
        }

        public void UnexportBackupLUNSnapshot(String lunSnapshotId, IFibreChannelHost fcHost)
        {
            try
            {
                var lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(this._client,
                     _hostName, _port, lunSnapshotId);
                var parentLunId = lunSnap.LunId;
                // Same guard as the iSCSI unexport: an empty parent LUN id silently skips the
                // unmap, and the log line still runs.
                if (parentLunId != null && !parentLunId.Equals(""))
                {
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapFcSnapshotFromfcHost(this._client, _hostName, _port,
                        lunSnapshotId, parentLunId, fcHost, null);
                }
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport backup fc lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Unexport fc snpashot " + lunSnapshotId);
        }

        public IStorageNFSShareSnapshot CreateBackupNFSShareSnapshot(IStorageNFSShare nfsShare, String backupJobName)
        {
            HwNfsShareSnapshot nfsShareSnapshot = new HwNfsShareSnapshot();

            HwNfsSnapshot hwNfsSnapshot = null;
            try {
                // Unlike the LUN name this one is not cut, so the NFS snapshot name is 47
                // characters. The "HwCylenoBackup" prefix is what GetSnapshots hides from listings
                // and what deleteTempNfsSnapshots uses to find leftovers.
                String snapshotName = String.Format("HwCylenoBackup_{0}", Guid.NewGuid().ToString().Replace("-", "")).Trim();
                // The snapshot is taken on the file system behind the share, whose id is the
                // share's VolumeId with "nfs_" removed.
                hwNfsSnapshot = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateNfsSnapshot(this._client, _hostName,
                           _port, nfsShare.VolumeId.Replace("nfs_",""), snapshotName);

                // The composite id joins the file system snapshot id and the share id with "|".
                // Snapshot "42" on share "7" gives "42|7", which the other NFS share snapshot
                // methods split apart again.
                nfsShareSnapshot.Id = hwNfsSnapshot.Id + "|" + nfsShare.Id;
                nfsShareSnapshot.Name = hwNfsSnapshot.Name;
                nfsShareSnapshot.NFSShareId = nfsShare.Id;

                StringBuilder snapshotSharePath = new StringBuilder();
                snapshotSharePath.Append("/");
                snapshotSharePath.Append(nfsShare.Name);
                // The share path takes the form "/<share name>/.snapshot/<snapshot name>". For
                // example share "data" and snapshot "HwCylenoBackup_ab..." give
                // "/data/.snapshot/HwCylenoBackup_ab...".
                snapshotSharePath.Append("/.snapshot/");
                snapshotSharePath.Append(hwNfsSnapshot.Name);

                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Connected snapshot share path : " + snapshotSharePath.ToString());
                nfsShareSnapshot.SnapshotSharePath = snapshotSharePath.ToString();
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Create nfs share snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            return nfsShareSnapshot;
        }

        public void DeleteBackupNFSShareSnapshot(String nfsShareSnapshotId)
        {
            // Only the part before "|" is used, and an id without "|" is kept whole. Both "42|7"
            // and "42" therefore delete snapshot "42", which lets deleteTempNfsSnapshots pass
            // plain snapshot ids.
            String nfsSnapshotId = Regex.Split(nfsShareSnapshotId, @"\|")[0];
            try
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Delete nfs share snapshot with nfs snapshot id : " + nfsSnapshotId);
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteNfsSnapshot(this._client, _hostName, _port, nfsSnapshotId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Delete nfs share snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Delete the nfs share snapshot " + nfsSnapshotId);
        }

        public IStorageNFSExport ExportBackupNFSShareSnapshot(String nfsShareSnapshotId, INFSHost nfsHost)
        {
            // Both halves come from the composite id built by CreateBackupNFSShareSnapshot. An id
            // without "|" makes index [1] throw IndexOutOfRangeException here, before the try, so
            // it is not turned into a CStorageException.
            String nfsShareId = Regex.Split(nfsShareSnapshotId, @"\|")[1];
            String nfsSnapshotId = Regex.Split(nfsShareSnapshotId, @"\|")[0];
            HwNFSExport nfsExport = null;
            try
            {
                // The snapshot is looked up to learn its file system (VolumeId). The device export
                // supplies the IP addresses for the file system export and is also the object
                // returned to the caller.
                HwNfsSnapshot nfsSnapshot = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNfsSnapshotBySnapId(
                    this._client, _hostName, _port, nfsSnapshotId);
                HwNFSExport portalNfsExport = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(this._client, _hostName, _port);

                List<HwAuthClient> authclients = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).getAuthClientByShareId(
                    this._client, _hostName, _port, nfsShareId);

                // If any client entry on the share is the wildcard "*", which matches every host
                // in NFS client lists, nothing is added. Otherwise each of the host's IP addresses
                // is added to the share with 0 as the final argument; the restore clone path
                // passes 1 there. An empty IP list adds nothing.
                bool needAddAccessWithRootPermission = true;
                HwNFSSnapshotExport nfsSnapshotExport;
                foreach (HwAuthClient authclient in authclients) {
                    if (authclient.name.Equals("*")) {
                        needAddAccessWithRootPermission = false;
                        break;
                    }
                }

                if (needAddAccessWithRootPermission && nfsHost.IpAddresses.Length != 0)
                {
                    foreach (String ipAddress in nfsHost.IpAddresses)
                    {
                        SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).addAuthClientByShareId(
                            this._client, _hostName, _port, nfsShareId, ipAddress, 0);
                    }
                }

                // The file system is exported by file system id, which is the snapshot's VolumeId
                // without "nfs_", with the device IP addresses. The caller then receives the
                // device-level export fetched above.
                nfsSnapshotExport = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNFSSnapshotExportByNfsFsId(
                    this._client, _hostName, _port, nfsSnapshotId, nfsSnapshot.VolumeId.Replace("nfs_", ""), portalNfsExport.IpAddresses);

                nfsExport = portalNfsExport;
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Export nfs share snapshot failed with error : " + e.ToString());
                // Unlike its siblings, this wraps e.ToString(), so the CStorageException message
                // carries the full exception text, including the stack trace.
                throw new Interaction.CStorageException("Export nfs share snapshot failed with error : " + e.ToString());
            }
            //for debug 
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(nfsExport));
            return nfsExport;
        }

        public void UnexportBackupNFSShareSnapshot(String nfsShareSnapshotId, INFSHost nfsHost)
        {
            String nfsSnapshotId = Regex.Split(nfsShareSnapshotId, @"\|")[0];//no need to filter share id
            try
            {
                // nfsHost is never read in this method, which is why deleteTempNfsSnapshots can
                // pass null. The export is removed by the file system id found through this
                // snapshot lookup.
                HwNfsSnapshot nfsSnapshot = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNfsSnapshotBySnapId(
                    this._client, _hostName, _port, nfsSnapshotId);
                SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).UnexportNfsSnapshotByNfsFsId(
                    this._client, _hostName, _port, nfsSnapshot.VolumeId.Replace("nfs_", ""));

            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Unexport nfs share snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Unexport nfs share snapshot " + nfsSnapshotId);
        }

        public IStorageLUNClone CreateRestoreLUNSnapshotClone(String snapshotId, String lunId)
        {
            HwLunClone lunClone = null;
            //create a copy based on the backed snapshot, and prepare for the volume copy
            try
            {
                // "Cyleno_Bak_Restore_" is 19 characters, so only the first 12 GUID hex digits
                // survive the cut to 31. deleteTempNfsClone matches this prefix on file systems,
                // so keep the two in step if the prefix changes.
                String restoreSnapshotCopyName = String.Format("Cyleno_Bak_Restore_{0}", Guid.NewGuid().ToString().Replace("-", "")).Trim().Substring(0, 31);
                // The truncated restore name is logged before the clone is made from snapshotId,
                // so a failed clone can still be traced by name.
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: LUN snapshot copy name is " + restoreSnapshotCopyName);
                lunClone = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateLunSnapshotClone(this._client, _hostName, _port,
                               snapshotId, restoreSnapshotCopyName);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Create lun snapshot clone failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            return lunClone;
        }

        public void DeleteRestoreLUNSnapshotClone(String lunCloneId)
        {
            try
            {
                // Clones are deleted through DeleteLunSnapshot, the same call used for backup LUN
                // snapshots, with the clone id as given.
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteLunSnapshot(this._client, _hostName, _port,
                    lunCloneId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: LUN snapshot delete failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Deleted cloned lun snapshot " + lunCloneId);
        }

        public IStorageiSCSIExport[] ExportRestoreLUNSnapshotClone(String lunCloneId, IISCSIHost iscsiHost)
        {
            //prepare for the volume copy
            HwIScsiSnapshotExport export = null;
            try
            {
                // GetLunSnapshotBySnapId accepts the clone id and yields the parent LUN id the
                // export needs, just as in the backup export.
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                    this._client, _hostName, _port, lunCloneId);
                String parentLunId = lunSnap.LunId;

                HwISCSIHost newHwIscsiHost = new HwISCSIHost(iscsiHost);
                // Restore exports mark the host as VMware_ESX, while the backup export uses
                // Windows.
                newHwIscsiHost.OS = HwOSType.VMware_ESX;
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetIScsiSnapshotExport(this._client, _hostName, _port, lunCloneId,
                            parentLunId, newHwIscsiHost);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export backup lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            //for debug
            if (export != null)
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
                return export.Exports;
            }
            return null;
        }

        public void UnexportRestoreLUNSnapshotClone(String lunCloneId, IISCSIHost iscsiHost)
        {
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: UnexportRestoreLUNSnapshotClone parameters : lunCloneId is " + lunCloneId + " iscsiHost is " + ReflectUtil.getObjectPropertyInfo(iscsiHost));
            try
            {
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                   this._client, _hostName, _port, lunCloneId);
                var parentLunId = lunSnap.LunId;
                // With a parent LUN id present, the clone is unmapped from the host and then
                // UnexportIScsiMappingsFromiscsiHost runs for that host, a second step the backup
                // unexport does not take. Both steps are skipped for an empty parent id.
                if (parentLunId != null && !parentLunId.Equals(""))
                {
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapIScsiSnapshotFromiscsiHost(this._client, _hostName, _port,
                            lunCloneId, parentLunId, iscsiHost, null);
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnexportIScsiMappingsFromiscsiHost(this._client, _hostName, _port, iscsiHost);
                }
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport iscsi restore lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Unexport restore lun snapshot " + lunCloneId + " from iSCSI host " + iscsiHost.Name);

        }

        public IStorageFibreChannelExport[] ExportRestoreLUNSnapshotClone(String lunCloneId, IFibreChannelHost fcHost)
        {
            //prepare the volume copy
            HwFcSnapshotExport export = null;
            try
            {
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                    this._client, _hostName, _port, lunCloneId);
                String parentLunId = lunSnap.LunId;

                HwFcHost newHwFcHost = new HwFcHost(fcHost);
                // Restore FC exports pass null for the occupied LUN numbers, because this overload
                // receives none.
                export = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetFcSnapshotExport(this._client, _hostName, _port,
                          newHwFcHost, lunCloneId, parentLunId, null);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export fc snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            //for debug
            if (export != null)
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
                return export.Exports;
            }
            return null;
        }

        public void UnexportRestoreLUNSnapshotClone(String lunCloneId, IFibreChannelHost fcHost)
        {
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: UnexportRestoreLUNSnapshotClone parameters : lunCloneId is " + lunCloneId + " fcHost is " + ReflectUtil.getObjectPropertyInfo(fcHost));
            try
            {
                HwFcHost newHwFcHost = new HwFcHost(fcHost);
                HwLunSnapshot lunSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(
                    this._client, _hostName, _port, lunCloneId);

                var parentLunId = lunSnap.LunId;
                // Mirrors the iSCSI restore unexport: the clone is unmapped and then
                // UnexportFcMappingsFromfcHost runs for the host. Both are skipped for an empty
                // parent LUN id, while the final log line still runs.
                if (parentLunId != null && !parentLunId.Equals(""))
                {
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapFcSnapshotFromfcHost(this._client, _hostName, _port,
                        lunCloneId, parentLunId, fcHost, null);

                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnexportFcMappingsFromfcHost(this._client, _hostName, _port,
                        fcHost);
                }
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Unexport restore fc lun snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Unexport restore lun snapshot " + lunCloneId + " from fc host " + fcHost.Name);

        }

        public IStorageNFSShareClone CreateRestoreNFSShareClone(String snapshotId, String shareId)
        {
            HwNfsShareClone nfsShareClone = null;

            try {
                // Unlike the LUN restore name, this one is not cut: 19 prefix characters plus 32
                // GUID hex digits make 51. deleteTempNfsClone looks for file systems whose names
                // start with "Cyleno_Bak_Restore".
                String nfsShareCopyName = String.Format("Cyleno_Bak_Restore_{0}", Guid.NewGuid().ToString().Replace("-", "")).Trim();
                nfsShareClone = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).CreateNfsCopyBySnapshotId(
                                this._client, _hostName, _port, snapshotId, nfsShareCopyName, shareId);

                String cloneShareId = nfsShareClone.Id;
                // Every client entry on the new clone's share is deleted by name, so the share is
                // left with none of its client entries until ExportRestoreNFSShareClone adds some.
                // A null or empty clone id skips this step.
                if (cloneShareId != null && !cloneShareId.Equals("")) {
                    List<HwAuthClient> hwAuthClients = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).getAuthClientByShareId(this._client,
                        _hostName, _port, cloneShareId);
                    foreach (HwAuthClient hwAuthClient in hwAuthClients) {
                        SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).deleteAuthClientByShareId(this._client, _hostName, _port,
                            cloneShareId, hwAuthClient.name);
                    }
                }
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Create restore nfs share clone failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: " + ReflectUtil.getObjectPropertyInfo(nfsShareClone));
            return nfsShareClone;
        }

        public void DeleteRestoreNFSShareClone(String nfsShareCloneId)
        {
            try
            {
                // Deletion takes the clone's share id. deleteTempNfsClone resolves that id from
                // the file system before calling here.
                SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).DeleteNfsCopyByNfsCloneId(
                        this._client, _hostName, _port, nfsShareCloneId);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Delete restore nfs share clone failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Deleted restore nfs share clone " + nfsShareCloneId);
        }

        public IStorageNFSExport ExportRestoreNFSShareClone(String nfsShareCloneId, INFSHost nfsHost)
        {
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ExportRestoreNFSShareClone nfsShareCloneId is " + nfsShareCloneId);
            HwNFSExport export = null;
            try {
                List<HwAuthClient> hwAuthClients = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).getAuthClientByShareId(
                                this._client, _hostName, _port, nfsShareCloneId);
                
                // Same wildcard rule as ExportBackupNFSShareSnapshot, except that each IP is added
                // with 1 as the final argument instead of 0. The returned export is the
                // device-level one, fetched after the client entries are added.
                bool needAddAccessWithRootPermission = true;
                foreach (HwAuthClient hwAuthClient in hwAuthClients) {
                    if (hwAuthClient.name.Equals("*"))
                    {
                        needAddAccessWithRootPermission = false;
                        break;
                    }
                }

                if (needAddAccessWithRootPermission && nfsHost.IpAddresses.Length != 0) {
                    foreach (String ipAddress in nfsHost.IpAddresses) {
                        SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).addAuthClientByShareId(this._client, _hostName, _port,
                            nfsShareCloneId, ipAddress, 1);
                    }
                }
                
                
                export = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(this._client, _hostName, _port);

            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Export clone nfs share failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            //for debug
            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: ----------return info------------" + ReflectUtil.getObjectPropertyInfo(export));
            return export;

        }

        public void UnexportRestoreNFSShareClone(String nfsShareCloneId, INFSHost nfsHost)
        {
            // Reverses the export by deleting one client entry per host IP, and an empty IP list
            // does nothing. There is no try here, so service failures reach the caller without
            // CStorageException wrapping.
            if (nfsHost.IpAddresses.Length != 0) {
                foreach (String ipAddress in nfsHost.IpAddresses) {
                    SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).deleteAuthClientByShareId(this._client, this._hostName, this._port,
                        nfsShareCloneId, ipAddress);
                }
            }
        }

        public IStorageSnapshot CreateVolumeSnapshot(String volumeId, String snapshotName, String snapshotDescription)
        {
            // Validation runs outside the try, so its CStorageException for a malformed, overlong
            // or duplicate name reaches the caller directly.
            ValidateSnapshotName(volumeId, snapshotName);

            IStorageSnapshot snapshot = null;
            try
            {
                // volumeId goes to the service unchanged, with its "lun_" or "nfs_" prefix intact.
                snapshot = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateVolumeSnapshot(this._client, _hostName, _port,
                       volumeId, snapshotName, snapshotDescription);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Create volume snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            return snapshot;
        }

        public void DeleteVolumeSnapshot(String volumeId, String snapshotId)
        {
            try
            {
                // Deletes by volume id and snapshot id through the same SnapshotService call that
                // DeleteProductionSnapshot uses; the two differ only in their log text.
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteVolumeSnapshot(this._client, _hostName, _port, volumeId,
                    snapshotId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Delete volume snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
        }

        public IStorageSnapshot CreateProductionSnapshot(String volumeId, String backupJobName)
        {
            // "Prod_" is 5 characters and the GUID 32, so the 37-character string is cut to 31,
            // keeping 26 GUID digits. The name never passes through ValidateSnapshotName, and
            // GetProductionSnapshots finds these snapshots by the "Prod_" prefix.
            String snapshotName = String.Format("{0}_{1}", "Prod", Guid.NewGuid().ToString().Replace("-","").Trim()).Substring(0, 31).Trim();

            IStorageSnapshot prodStorageSnap = null;
            try
            {
                // Created with an empty description. backupJobName does not enter the name.
                prodStorageSnap = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateVolumeSnapshot(this._client, _hostName, _port,
                        volumeId, snapshotName, "");
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Create volume snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            return prodStorageSnap;
        }

        public void DeleteProductionSnapshot(String volumeId, String snapshotId)
        {
            try
            {
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteVolumeSnapshot(this._client, _hostName, _port, volumeId,
                    snapshotId);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Delete production snapshot failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
        }

        /// <summary>
        /// Releases the storage client.
        /// </summary>
        public void Dispose()
        {
            try {
                // Setting _client to null after disposing makes a second Dispose do nothing.
                if (_client != null) {
                    _client.Dispose();
                    _client = null;
                }
            }
            catch (Exception e) {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Dispose failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

        }

        public void DeleteTempStorageInfrastructure()
        {
            // Clean-up runs in a fixed order: NFS snapshots, LUN snapshots and NFS clones first,
            // then mapping views before host groups and LUN groups, and hosts last. None of the
            // helpers catches errors, so the first failure stops every later step and reaches the
            // caller.
            deleteTempNfsSnapshots();
            deleteTempLunSnapshots();
            deleteTempNfsClone();
            deleteTempMappingView();
            deleteTempHostGroup();
            deleteTempLunGroup();
            deleteTempHost();
        }

        public IStorageLUN[] GetLUNsThatMayBeAccessedByFcHost(IFibreChannelHost fcHost)
        {
            List<IStorageLUN> luns = null;
            try
            {
            // The FC host's adapters are matched to an array host. Both no match and an empty host
            // id return null without raising an exception.
            var hwHost = SingletonContainer.Instance().getSingleton<HostService>(_logger).getHostIdByFcWWPN(this._client, _hostName, _port,
                new HwFcHost(fcHost).Adapters);
            if (hwHost == null)
            {
               _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: No FC initiator can be found or the FC initiator are all down.");
               return null;
            }
            if (hwHost.Item1 == null || "".Equals(hwHost.Item1)) {
                return null;
            }

                // Once a host is found, every LUN on the array is returned. The host id only gates
                // the call and does not filter the list.
                luns = SingletonContainer.Instance().getSingleton<LunService>(_logger).getAllLuns(
                    this._client, _hostName, _port).ConvertAll(input => (IStorageLUN)input);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Get luns that may be accessed by FC host failed with error : " + e.ToString() + e.StackTrace);
                throw new Interaction.CStorageException(e.Message);
            }
            if (luns != null) {
                return luns.ToArray();
            }

            return null;
        }

        public IStorageLUN[] GetLUNsThatMayBeAccessedByIScsiHost(IISCSIHost iscsiHost)
        {
            List<IStorageLUN> luns = null;
            try
            {
                // iscsiHost is not consulted, and every LUN on the array is returned. Any failure
                // is reported with a fixed message about iSCSI initiators whatever its cause, so
                // the real error appears only in the log.
                luns = SingletonContainer.Instance().getSingleton<LunService>(_logger).getAllLuns(
                    this._client, _hostName, _port).ConvertAll(input => (IStorageLUN)input);
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get luns that may be accessed by iSCSI host failed with error : " + e.ToString());
                throw new Interaction.CStorageException("No iSCSI initiator can be found or the iSCSI initiator are all down.");
            }
            if (luns != null) {
                return luns.ToArray();
            }

            return null;
        }

        public IEnumerable<IStorageSnapshot> GetProductionSnapshots(String volumeId)
        {
            List<IStorageSnapshot> prodSnapshots = null;
            try
            {
                List<IStorageSnapshot> allsnapshots = null;
                // Only "lun_" and "nfs_" ids are listed. Any other id leaves allsnapshots null,
                // and the method then returns null rather than an empty sequence.
                if (volumeId.StartsWith("lun_"))
                {
                    allsnapshots = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotsList(this._client, 
                        _hostName, _port, volumeId.Replace("lun_","")).ConvertAll(input => (IStorageSnapshot)input);

                }
                if (volumeId.StartsWith("nfs_"))
                {
                    allsnapshots = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).getNfsSnapshotsListByFsId(this._client,
                        _hostName, _port, volumeId.Replace("nfs_", "")).ConvertAll(input =>(IStorageSnapshot)input);


                }
                if (allsnapshots != null)
                {
                    // Only names beginning "Prod_", the prefix used by CreateProductionSnapshot,
                    // are kept, so backup and user snapshots on the same volume are excluded.
                    prodSnapshots = allsnapshots.Where(s => s.Name.StartsWith("Prod_")).ToList();
                }
                
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get production snapshots failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            return prodSnapshots;
        }

        public String GetStorageOsVersion()
        {
            StringBuilder osVersion = new StringBuilder();
            try {
                // The result reads "<model>_<PRODUCTVERSION>", with "_<patchVersion>" appended
                // only when patchVersion is non-empty; PRODUCTVERSION "V300" and an empty patch
                // give "<model>_V300". A missing key throws KeyNotFoundException, a non-numeric
                // PRODUCTMODE throws FormatException, and both are rewrapped.
                Dictionary<String, String> SysVersionInfo = SingletonContainer.Instance().getSingleton<SystemService>(_logger).GetSystemInfo(this._client, _hostName, _port);
               
                // <model> is the HwProductModel member name for PRODUCTMODE with its first
                // character dropped. A number with no named member turns into its digits, and
                // Substring(1) then drops the first digit.
                osVersion.Append(((HwProductModel)Convert.ToInt32(SysVersionInfo["PRODUCTMODE"])).ToString().Substring(1));
                osVersion.Append("_");
                osVersion.Append(SysVersionInfo["PRODUCTVERSION"]);
                if (!SysVersionInfo["patchVersion"].Equals("")) {
                    osVersion.Append("_");
                    osVersion.Append(SysVersionInfo["patchVersion"]);
                }

            }
            catch(Exception e)
            {
                _logger.Error("Galvorio_log: Get storage os version failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }

            return osVersion.ToString();
        }

        public void RunInternalTest()
        {
            // This client offers no internal test. The NotSupportedException is thrown as is, not
            // as a CStorageException.
            throw new NotSupportedException();
        }

        public void ValidateSnapshotName(String volumeId, String snapshotName)
        {
            // Characters in U+4E00 to U+9FBB count 3 toward the length and all others count 1, so
            // "snap_1" counts 6.
            int snapshotNameLength = 0;
            
            // if the string contains chinese character, a Chinese character occupy three heuristic chars
            foreach (var heuristicChar in snapshotName.ToArray())
            {
                if (Regex.IsMatch(heuristicChar.ToString(), "[\\u4e00-\\u9fbb]{1}")) {
                    snapshotNameLength += 3;
                }
                else {
                    snapshotNameLength += 1;
                }

            }
            // The character rule is checked before the length rule, so a name breaking both
            // reports the format error; only letters, digits and underscores pass. A 32-letter
            // name passes this check and then fails on length, since 32 exceeds 31.
            if (Regex.IsMatch(snapshotName, "[^A-Za-z0-9_]+"))
            {
                throw new Interaction.CStorageException("Incorrect format. Name can contain only letters, numbers, and underlines.");
            }
            if (snapshotNameLength > 31)
            {
                throw new Interaction.CStorageException("Incorrect format. Name cannot exceed max length 31.");
            }

            //validate snapshot name duplicated
            bool snapshotNameDuplicated = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).checkIfSnapNameDuplicate(this._client,
                _hostName, _port, volumeId, snapshotName);
            // The array is asked about duplicate names on the volume only after both local checks
            // pass.
            if (snapshotNameDuplicated) 
            {
                throw new Interaction.CStorageException("The snapshot name {0} is duplicated", snapshotName);
            }
           
        }

        public IStorageLUNClone GetLunClone(String lunCloneId) {
            HwLunClone lunClone = null;
            try {
                // A LUN clone is read back through the snapshot lookup, and its fields are copied
                // one by one into a new HwLunClone.
                HwLunSnapshot hwlunSnapshot = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotBySnapId(this._client, 
                    _hostName, _port, lunCloneId);

                lunClone = new HwLunClone();
                // GetLunSnapshotBySnapId answers the id with its "lun_snap_" prefix already, so
                // that GetSnapshot sends it to the LUN service.
                lunClone.Id = hwlunSnapshot.Id;
                lunClone.LunId = hwlunSnapshot.LunId;
                lunClone.Name = hwlunSnapshot.Name;
                lunClone.SCSIUniqueId = hwlunSnapshot.SCSIUniqueId;
                lunClone.SnapshotId = hwlunSnapshot.SnapshotId;
                
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get lun snapshot clone failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            return lunClone;
        }

        public IStorageNFSShareClone GetNfsShareClone(String nfsShareCloneId) {
            HwNfsShareClone nfsShareClone = null;
            try {
                HwNFSShare hwNfsShare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(this._client, 
                    _hostName, _port, nfsShareCloneId);
                // Assumes VolumeId starts with "nfs_": the first four characters are dropped
                // whatever they are, so "nfs_15" gives "15".
                String fsId = hwNfsShare.VolumeId.Substring("nfs_".Length);
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: GetNfsShareClone ,nfsShareCloneId=" + nfsShareCloneId + ",fsId=" + fsId);
                HwNfsFs nfsfs = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).getNfsFsByFsId(this._client, _hostName, _port, fsId);

                nfsShareClone = new HwNfsShareClone();
                // Path and name both come from the file system: the path is "/" plus its name, and
                // Name has every "/" removed. A file system named "clone1" gives "/clone1" and
                // "clone1", and both Id and NFSShareId stay the share id passed in.
                nfsShareClone.CloneSharePath = "/" + nfsfs.Name;
                nfsShareClone.Id = nfsShareCloneId;
                nfsShareClone.Name = nfsfs.Name.Replace("/", "");
                nfsShareClone.NFSShareId = nfsShareCloneId;
                nfsShareClone.SnapshotId = nfsfs.SnapShotId;
            }
            catch (Exception e) {
                _logger.Error("Galvorio_log: Get restore nfs share clone failed with error : " + e.ToString());
                throw new Interaction.CStorageException(e.Message);
            }
            return nfsShareClone;
        }
        
        private void deleteTempNfsSnapshots() {
            List<HwNfsFs> hwNfsFses = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetAllNfsFs(this._client, this._hostName, 
                this._port);
            // Temporary backup snapshots are gathered across every file system before any is
            // removed. Null or empty lists are skipped without further calls.
            List<HwNfsSnapshot> hwNfsSnapshots = new List<HwNfsSnapshot>();
            if (hwNfsFses != null && hwNfsFses.Count > 0)
            {
                foreach (HwNfsFs hwNfsFs in hwNfsFses)
                {
                    List<HwNfsSnapshot> HwNfsSnaps = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).getNfsSnapshotsListByFsId(
                        this._client, this._hostName, this._port, hwNfsFs.ID);
                    if (HwNfsSnaps != null && HwNfsSnaps.Count > 0)
                    {
                        foreach (HwNfsSnapshot hwNfsSnap in HwNfsSnaps)
                        {
                            if (hwNfsSnap.Name.StartsWith("HwCylenoBackup"))
                            {
                                hwNfsSnapshots.Add(hwNfsSnap);
                            }
                        }
                    }
                }
            }
            if (hwNfsSnapshots.Count > 0)
            {
                foreach (HwNfsSnapshot hwNfsSnapshot in hwNfsSnapshots)
                {
                    // A plain snapshot id works here because both methods keep only the part
                    // before "|", and the unexport never reads its host, so null is accepted.
                    UnexportBackupNFSShareSnapshot(hwNfsSnapshot.Id, null);
                    DeleteBackupNFSShareSnapshot(hwNfsSnapshot.Id);
                }
            }

        }
        private void deleteTempLunSnapshots() {
            List<HwLunSnapshot> hwLunSnapshots = new List<HwLunSnapshot>();
            // Null is passed as the LUN id, and the results are then kept only if their names
            // begin "HwCylenoBackup".
            List<HwLunSnapshot> hwLunSnaps = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotsList(this._client, 
                this._hostName, this._port, null);
            if (hwLunSnaps != null && hwLunSnaps.Count > 0)
            {
                foreach (HwLunSnapshot hwLunSnap in hwLunSnaps)
                {
                    if (hwLunSnap.Name.StartsWith("HwCylenoBackup"))
                    {
                        hwLunSnapshots.Add(hwLunSnap);
                    }
                }
            }
            if (hwLunSnapshots.Count > 0) {
                foreach (HwLunSnapshot hwLunSnapshot in hwLunSnapshots)
                {
                    // The host it was exported to is not known here, so the snapshot is taken out
                    // of its LUN group without one.
                    SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).UnMapIScsiSnapshot(this._client, _hostName, _port,
                        hwLunSnapshot.Id, hwLunSnapshot.LunId);
                    // DeleteBackupLUNSnapshot wraps any failure in a CStorageException, which ends
                    // this loop and the rest of the clean-up.
                    DeleteBackupLUNSnapshot(hwLunSnapshot.Id);
                }
            }
        }

        private void deleteTempNfsClone() {
            List<HwNfsFs> hwNfsFscollection = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetAllNfsFs(this._client, this._hostName,
                this._port);

            if (hwNfsFscollection != null && hwNfsFscollection.Count > 0) {
                foreach (HwNfsFs nfsfs in hwNfsFscollection)
                {
                    // File systems are recognised by "Cyleno_Bak_Restore", the prefix of the names
                    // built by CreateRestoreLUNSnapshotClone and CreateRestoreNFSShareClone.
                    if (nfsfs.Name.StartsWith("Cyleno_Bak_Restore"))
                    {
                        // DeleteRestoreNFSShareClone takes the id of the clone's share, not of the
                        // clone file system.
                        HwNFSExport nfsExport = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(_client, _hostName, _port);
                        // The first share of the file system is taken. First throws
                        // InvalidOperationException for a file system with no shares, which ends
                        // the clean-up. The device export is fetched again for each matching file
                        // system.
                        DeleteRestoreNFSShareClone(SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareListByFs(
                            _client, _hostName, _port, nfsfs.ID, nfsExport).First().Id);
                    }
                }
            }
        }

        private void deleteTempHost() {
            List<HwHost> hwHostCollection = SingletonContainer.Instance().getSingleton<HostService>(_logger).getAllHosts(this._client, this._hostName,
                this._port);
            if (hwHostCollection != null && hwHostCollection.Count > 0)
            {
                foreach (HwHost hwHost in hwHostCollection)
                {
                    // Hosts are matched only by the "HwCylenoHost_" name prefix and deleted by ID.
                    if (hwHost.Name.StartsWith("HwCylenoHost_"))
                    {
                        SingletonContainer.Instance().getSingleton<HostService>(_logger).deleteHost(this._client, this._hostName, this._port, hwHost.ID);
                    }
                }
            }
        }

        private void deleteTempMappingView()
        {
            List<HwMappingView> hwMappingViewCollection = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).getAllMappingViews(
                this._client, this._hostName, this._port);
            if (hwMappingViewCollection != null && hwMappingViewCollection.Count > 0)
            {
                foreach (HwMappingView hwMappingView in hwMappingViewCollection)
                {
                    // Mapping views are matched by the "HwCylenoMapView_" prefix and deleted by
                    // ID, before the host groups and LUN groups they may refer to are processed.
                    if (hwMappingView.Name.StartsWith("HwCylenoMapView_"))
                    {
                        SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).deleteMappingView(this._client, this._hostName, this._port,
                            hwMappingView.ID);
                    }
                }
            }
        }

        private void deleteTempHostGroup()
        {
            List<HwHostGroup> hwHostGroupCollection = SingletonContainer.Instance().getSingleton<HostService>(_logger).getAllHostGroups(this._client, 
                this._hostName, this._port);
            if (hwHostGroupCollection != null && hwHostGroupCollection.Count > 0)
            {
                foreach (HwHostGroup hwHostGroup in hwHostGroupCollection)
                {
                    // Host groups are matched by the "HwCylenoHostGroup_" prefix and deleted by
                    // ID.
                    if (hwHostGroup.Name.StartsWith("HwCylenoHostGroup_"))
                    {
                        SingletonContainer.Instance().getSingleton<HostService>(_logger).deleteHostGroup(this._client, this._hostName, this._port,
                            hwHostGroup.ID);
                    }
                }
            }
        }

        private void deleteTempLunGroup()
        { 
            List<HwLunGroup> hwLunGroupCollection = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).getAllLunGroups(this._client, 
                this._hostName, this._port);
            if (hwLunGroupCollection != null && hwLunGroupCollection.Count > 0)
            {
                foreach (HwLunGroup hwLunGroup in hwLunGroupCollection)
                {
                    if (hwLunGroup.Name.StartsWith("HwCylenoLunGroup_"))
                    {
                        // LUN groups are matched by the "HwCylenoLunGroup_" prefix. Unlike the
                        // other helpers, the whole group object is passed to the delete call
                        // rather than its ID.
                        SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).deleteLunGroup(this._client, this._hostName, this._port,
                            hwLunGroup);
                    }
                }
            }
        }


    }

}
