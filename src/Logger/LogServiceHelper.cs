using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger
{
    /// <summary>
    /// Writes log lines to files under a root folder, one sub-folder per directory name. Lines are
    /// gathered in a batch per folder and written when the batch holds the batch count or, at the
    /// latest, a second after its first line. A file that would grow past the size limit is rolled
    /// over, and at most the file count of files is kept per folder.
    /// </summary>
    internal sealed class LogServiceHelper
    {
        public static readonly LogServiceHelper Intance = new LogServiceHelper();

        private readonly object _lock = new object();
        private readonly Dictionary<string, LogBatch> _batches = new Dictionary<string, LogBatch>();
        private string _logPath;
        private int _batchCount;
        private long _maxFileSize;
        private int _maxFileCount;
        private Timer _timer;

        public void Start(string logPath, int batchCount, long maxFileSize, int maxFileCount)
        {
            lock (_lock)
            {
                _logPath = logPath;
                _batchCount = batchCount;
                _maxFileSize = maxFileSize;
                _maxFileCount = maxFileCount;
                if (_timer == null)
                {
                    _timer = new Timer(state => Flush(false), null, 1000, 1000);
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush(true);
                }
            }
        }

        public void Write(string dir, string msg, string logOperator)
        {
            LogModel log = new LogModel() { Msg = msg, Operator = logOperator, Dir = dir };
            lock (_lock)
            {
                LogBatch batch;
                if (!_batches.TryGetValue(dir, out batch))
                {
                    batch = new LogBatch() { Dir = dir };
                    _batches.Add(dir, batch);
                }
                if (batch.Count == 0)
                {
                    batch.StartTime = log.CreatedTime;
                }
                batch.LogStr.AppendLine(String.IsNullOrEmpty(log.Operator) ? log.Msg : log.Operator + " " + log.Msg);
                batch.Count++;
                if (batch.Count >= _batchCount)
                {
                    WriteBatch(batch);
                }
            }
        }

        private void Flush(bool all)
        {
            lock (_lock)
            {
                foreach (LogBatch batch in _batches.Values)
                {
                    if (batch.Count > 0 && (all || DateTime.Now - batch.StartTime >= TimeSpan.FromSeconds(1)))
                    {
                        WriteBatch(batch);
                    }
                }
            }
        }

        private void WriteBatch(LogBatch batch)
        {
            string folder = Path.Combine(_logPath, batch.Dir);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, batch.Dir + ".log");
            string text = batch.LogStr.ToString();
            if (File.Exists(file) && new FileInfo(file).Length + Encoding.UTF8.GetByteCount(text) > _maxFileSize)
            {
                // The oldest file goes, the others move up one number, and the full file becomes .1.
                for (int i = _maxFileCount - 1; i >= 1; i--)
                {
                    string older = Path.Combine(folder, batch.Dir + "." + i + ".log");
                    string newer = i == 1 ? file : Path.Combine(folder, batch.Dir + "." + (i - 1) + ".log");
                    if (File.Exists(older) && i == _maxFileCount - 1)
                    {
                        File.Delete(older);
                    }
                    if (File.Exists(newer))
                    {
                        File.Move(newer, older);
                    }
                }
            }
            File.AppendAllText(file, text);
            batch.LogStr.Clear();
            batch.Count = 0;
        }
    }
}
