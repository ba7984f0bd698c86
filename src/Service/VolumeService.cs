/*
 * Lists the array's volumes of both kinds, block LUNs and file systems, and looks up one volume by
 * its prefixed ID. Both list methods page through the REST API in windows of HwConstants.PAGE_STEP
 * records, limited to the session's vStore when one is set. Each record becomes an HwVolume whose
 * ID carries a "lun_" or "nfs_" prefix. Paging stops at the first short, empty or failed page.
 * getVolumeByVolumeId reads that prefix to pick LunService or NfsFsService from
 * SingletonContainer.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class VolumeService
    {
        /// <summary>
        /// Used for the per-page debug output and for error reports.
        /// </summary>
        private IStoragePluginLogger _logger;

        public VolumeService()
        {
        }

        public VolumeService(IStoragePluginLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// gets the logic volumes list.
        /// </summary>
        /// <returns>the logic volumes list.</returns>
        public List<HwVolume> getAllLunVolumesList(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            var volumes = new List<HwVolume>();
            // Zero-based page number. Page n asks for range=[n*PAGE_STEP-(n+1)*PAGE_STEP], so with
            // a step of 100, page 2 requests [200-300].
            var index = 0;
            while (true)
            {
                // filter=SUBTYPE::0 asks only for records whose SUBTYPE is 0. deviceId comes from
                // the client's session entry for this host.
                var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lun?range=[{3}-{4}]&filter=SUBTYPE::0", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], index * HwConstants.PAGE_STEP, (index + 1) * HwConstants.PAGE_STEP);
                // An empty vstoreId means no vStore scope, so the parameter is added only when the
                // session has one.
                if (!_client.tokenSnForDevices[_hostName]["vstoreId"].Equals(""))
                {
                    url = string.Format("{0}&vstoreId={1}", url, _client.tokenSnForDevices[_hostName]["vstoreId"]);
                }
                var response = _client.SendRequest(url, null, "GET");
                var jsonObject = JsonConvert.DeserializeObject<JObject>(response);
                // error.code must be present. A zero code with a null data section ends the loop
                // and keeps the pages gathered so far.
                var code = Convert.ToInt32(jsonObject["error"]["code"].ToString());
                if (code == 0 && jsonObject["data"] != null)
                {
                    var size = jsonObject["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Current query result size of lun list : " + size);

                    // A size of 0, or one larger than PAGE_STEP, adds nothing and stops paging.
                    if (size > 0 && size <= HwConstants.PAGE_STEP)
                    {
                        for (var i = 0; i < size; i++)
                        {
                            // Every record must carry NAME, ID, CAPACITY, ALLOCTYPE, HEALTHSTATUS,
                            // RUNNINGSTATUS, PARENTID and WWN, because ToString is called on each.
                            // CAPACITY must parse as an unsigned integer and is multiplied by 512,
                            // so 2097152 becomes 1073741824.
                            var lunVolume = new HwVolume(
                                jsonObject["data"][i]["NAME"].ToString(),
                                "lun_" + jsonObject["data"][i]["ID"].ToString(),
                                ulong.Parse(jsonObject["data"][i]["CAPACITY"].ToString()) * 512,
                                _client.tokenSnForDevices[_hostName]["deviceId"],
                                jsonObject["data"][i]["ALLOCTYPE"].ToString(),
                                jsonObject["data"][i]["HEALTHSTATUS"].ToString(),
                                jsonObject["data"][i]["RUNNINGSTATUS"].ToString(),
                                jsonObject["data"][i]["PARENTID"].ToString(),
                                HwVolumeType.LUN,
                                jsonObject["data"][i]["WWN"].ToString()
                                );
                            // vstoreId is the only optional field; a record without it gets an
                            // empty string.
                            lunVolume.vStoreId = jsonObject["data"][i]["vstoreId"] == null ? "" : jsonObject["data"][i]["vstoreId"].ToString();
                            volumes.Add(lunVolume);
                        }
                        //如果返回值是100，那么则继续进行查询，区间为[(index * 100),(index + 1) * 100]
                        if (size == HwConstants.PAGE_STEP)
                        {
                            index++;
                            continue;
                        }
                        break;
                    }
                    break;
                }
                // A failed page is logged and ends paging, but volumes from earlier pages are
                // still returned.
                if (code != 0)
                {
                    _logger.Error(
                        "Galvorio_log: Get all lun volumes failed with error code : " +
                        jsonObject["error"]["code"]?.ToString() + " error message : " +
                        jsonObject["error"]["description"]?.ToString());
                    break;
                }
                // Reached only for a zero code with no data section.
                break;
            }
            return volumes;
        }

        /// <summary>
        /// gets the file system volume list.
        /// </summary>
        /// <returns>the file system volume list.</returns>
        public List<HwVolume> getAllNfsVolumesList(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            var volumes = new List<HwVolume>();
            var index = 0;
            while (true)
            {
                // Uses the same window arithmetic as the LUN query, but against the filesystem
                // resource and with no SUBTYPE filter.
                var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], index * HwConstants.PAGE_STEP, (index + 1) * HwConstants.PAGE_STEP);
                if (!_client.tokenSnForDevices[_hostName]["vstoreId"].Equals(""))
                {
                    url = string.Format("{0}&vstoreId={1}", url, _client.tokenSnForDevices[_hostName]["vstoreId"]);
                }
                var response = _client.SendRequest(url, null, "GET");
                var jsonObject = JsonConvert.DeserializeObject<JObject>(response);
                var code = Convert.ToInt32(jsonObject["error"]["code"].ToString());
                if (code == 0 && jsonObject["data"] != null)
                {
                    var size = jsonObject["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Current query result size of NFS file system list : " + size);

                    if (size > 0 && size <= HwConstants.PAGE_STEP)
                    {
                        for (var i = 0; i < size; i++)
                        {
                            // IDs get an "nfs_" prefix and the WWN argument is always an empty
                            // string; the other fields must be present, as for LUNs.
                            var nfsVolume = new HwVolume(
                                jsonObject["data"][i]["NAME"].ToString(),
                                "nfs_" + jsonObject["data"][i]["ID"].ToString(),
                                ulong.Parse(jsonObject["data"][i]["CAPACITY"].ToString()) * 512,
                                _client.tokenSnForDevices[_hostName]["deviceId"],
                                jsonObject["data"][i]["ALLOCTYPE"].ToString(),
                                jsonObject["data"][i]["HEALTHSTATUS"].ToString(),
                                jsonObject["data"][i]["RUNNINGSTATUS"].ToString(),
                                jsonObject["data"][i]["PARENTID"].ToString(),
                                HwVolumeType.NFS,
                                ""
                                );
                            nfsVolume.vStoreId = jsonObject["data"][i]["vstoreId"] == null ? "" : jsonObject["data"][i]["vstoreId"].ToString();
                            volumes.Add(nfsVolume);
                        }
                        //如果返回值是100，那么则继续进行查询，区间为[(index * 100),(index + 1) * 100]
                        if (size == HwConstants.PAGE_STEP)
                        {
                            index++;
                            continue;
                        }
                        break;
                    }
                    break;
                }
                // Logs the failure and returns the file systems gathered from earlier pages.
                if (code != 0)
                {
                    _logger.Error("Galvorio_log: Get all nfs volumes failed with error code : " + jsonObject["error"]["code"]?.ToString() + " error message : " + jsonObject["error"]["description"]?.ToString());
                    break;
                }
                break;
            }
            return volumes;
        }

        public HwVolume getVolumeByVolumeId(CGalvorioRESTClient _client, string _hostName, int _port, string volumeId)
        {
            HwVolume volume = null;
            // Only the "lun_" prefix is tested. Every other ID, whether prefixed "nfs_" or not, is
            // looked up as a file system.
            if (volumeId.StartsWith("lun_"))
            {
                // The prefix is stripped before the lookup, so "lun_12" queries LUN "12". The
                // result's VolumeId becomes the volume ID, and its Size is copied over.
                var lun = SingletonContainer.Instance().getSingleton<LunService>(_logger).GetLunById(_client, _hostName, _port, volumeId.Replace("lun_", ""));
                volume = new HwVolume(lun.Name, lun.VolumeId, HwVolumeType.LUN);
                volume.Size = lun.Size;
            }
            else
            {
                // Replace removes every "nfs_" occurrence, so "nfs_7" queries file system "7". The
                // volume ID is then rebuilt with the prefix in front of the returned ID.
                var nfsFs = SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).getNfsFsByFsId(_client, _hostName, _port, volumeId.Replace("nfs_", ""));
                volume = new HwVolume(nfsFs.Name, "nfs_" + nfsFs.ID, HwVolumeType.NFS);
                volume.Size = nfsFs.Size;
            }
            return volume;
        }
    }
}
