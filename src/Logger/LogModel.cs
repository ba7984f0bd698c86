/*
 * Data holders for log records. LogModel carries one entry: its creation time, message, operator,
 * level and folder name. LogBatch gathers log text for a folder together with a count and a start
 * time. Both types are marked Serializable.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger
{
    [Serializable]
    public class LogModel
    {
        public LogModel()
        {
            // Taken as local time, not UTC, when the object is built; the public setter can
            // overwrite it.
            CreatedTime = DateTime.Now;
        }

        /// <summary>
        /// 到生成日志代码行的时间
        /// </summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// 日志信息

        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 发生事件的操作者

        /// </summary>
        public string Operator { get; set; }
        public string Level { get; set; }
        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string Dir { get; set; }
    }
    [Serializable]
    class LogBatch
    {
        public LogBatch()
        {
            // Created up front so text can be appended to a new batch without a null check.
            LogStr = new StringBuilder();
        }
        public string Dir { get; set; }
        public int Count { get; set; }
        public DateTime StartTime { get; set; }
        public StringBuilder LogStr { get; set; }
    }
}
