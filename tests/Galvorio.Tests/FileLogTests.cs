using System;
using System.IO;
using System.Linq;
using System.Threading;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Xunit;

namespace Galvorio.Tests
{
    /// <summary>
    /// Joins the array collection so it never runs beside tests that use the array.
    /// </summary>
    [Collection("array")]
    public sealed class FileLogTests
    {
        private static readonly string LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hw_plugin_log", "hw");

        public FileLogTests()
        {
            // Each test starts from no log files, so hw.1.log can only come from that test's
            // writes.
            if (Directory.Exists(LogDir))
            {
                Directory.Delete(LogDir, true);
            }
        }

        [Fact]
        public void LinesLandInOrderInTheLogFile()
        {
            string id = Guid.NewGuid().ToString("N");
            HwFilePluginLogger.getInstance().Message("first " + id);
            HwFilePluginLogger.getInstance().Error("second {0}", id);
            string text = "";
            // Lines reach the file later, so this polls up to 50 × 100 ms = 5 s.
            for (int i = 0; i < 50 && !text.Contains("second " + id); i++)
            {
                Thread.Sleep(100);
                text = File.Exists(Path.Combine(LogDir, "hw.log")) ? File.ReadAllText(Path.Combine(LogDir, "hw.log")) : "";
            }
            Assert.True(text.IndexOf("first " + id) >= 0 && text.IndexOf("first " + id) < text.IndexOf("second " + id), text);
            // The line written through Error carries its level name.
            Assert.Contains("Error", text.Split('\n').First(l => l.Contains("second " + id)));
        }

        [Fact]
        public void FullFileRollsOverAtTheSizeLimit()
        {
            string line = new string('x', 6 * 1024);
            // 18 MB: even with the timer flushing part of a batch, more than the 10 MB limit reaches the files.
            for (int round = 0; round < 3; round++)
            {
                for (int i = 0; i < 1024; i++)
                {
                    HwFilePluginLogger.getInstance().Message("round" + round + " " + line);
                }
            }
            var files = Directory.GetFiles(LogDir);
            Assert.Contains(Path.Combine(LogDir, "hw.1.log"), files);
            // No file may pass 10 × 1024 × 1024 = 10485760 bytes.
            Assert.All(files, f => Assert.True(new FileInfo(f).Length <= 10 * 1024 * 1024, f));
            // Some file still holds round0 lines, so the rollover keeps the earlier file and does
            // not discard it.
            Assert.Contains(files, f => File.ReadAllText(f).Contains("round0 "));
        }
    }
}
