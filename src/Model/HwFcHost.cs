/*
 * Represents a Fibre Channel host with a name, an ID and its adapters. One constructor takes these
 * parts directly; the other copies them from any IFibreChannelHost and rebuilds its adapters.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    using Cyleno.Backup.PublicStoragePlugin.Interaction;
    using System;
    using System.Collections.Generic;

    public class HwFcHost : IFibreChannelHost
    {
        #region 接口属性

        public string Name { get; set; }

        public string ID { get; set; }

        public IFibreChannelAdapter[] Adapters { get; set; }

        #endregion

        public HwFcHost(string name, string id, IFibreChannelAdapter[] adapters)
        {
            this.Name = name;
            this.ID = id;
            this.Adapters = adapters;
        }

        /// <summary>
        /// 初始化主机调用的构造函数
        /// </summary>
        /// <param name="fcHost"></param>
        public HwFcHost(IFibreChannelHost fcHost)
        {
            this.Name = fcHost.Name;
            List<IFibreChannelAdapter> adapterList = new List<IFibreChannelAdapter>();
            // fcHost and its Adapters array are both dereferenced here, so neither may be null.
            foreach (IFibreChannelAdapter item in fcHost.Adapters)
            {
                // Removes every colon from each WWN, so "20:00:00:25" becomes "20000025"; a null
                // WWN stays null instead of throwing.
                IFibreChannelAdapter adapter = new HwFibreChannelAdapter(item.NodeWWN == null ? null : item.NodeWWN.Replace(":", ""), item.PortWWN == null ? null : item.PortWWN.Replace(":", ""));
                adapterList.Add(adapter);
            }

            this.Adapters = adapterList.ToArray();
        }
    }
}
