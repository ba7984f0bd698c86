/*
 * Formats plugin log lines the same way as the console logger and hands each one to
 * LogServiceHelper.Intance.Write under the category "hw" with an empty last argument. The
 * constructor is private, so instances come only from getInstance. That method creates one on its
 * first call and caches it in _instance. Creating the instance starts the log service with a
 * folder under the application's base directory, so the service is started before any Write from
 * this class. Message and Error prefix the caller's type and method name, found by walking two
 * frames up the stack; Warning and Exception leave it out.
 */
using System;
using System.Threading;

using Cyleno.Backup.PublicStoragePlugin.Interaction;
using System.Diagnostics;
using System.IO;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger
{
    internal sealed class HwFilePluginLogger : IStoragePluginLogger
    {
        /// <summary>
        /// Cached instance, null until the first getInstance call; later calls return it unchanged.
        /// </summary>
        private static HwFilePluginLogger _instance;

        public static HwFilePluginLogger getInstance()
        {
            if (_instance == null)
            {
                _instance = new HwFilePluginLogger();
            }
            return _instance;
        }

        private HwFilePluginLogger()
        {
            // Path.Combine appends the folder name with its trailing slash to
            // AppDomain.CurrentDomain.BaseDirectory, so the log folder sits beside the running
            // application.
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hw_plugin_log/");
            // Start gets the folder and the numbers 1024, 10 × 1024 × 1024 = 10,485,760 and 10.
            LogServiceHelper.Intance.Start(logPath,1024, 1024 * 1024 * 10, 10);
        }

        public void Message(string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Message);
            // Text is formatted only when arguments are given, so the braces of a plain text are
            // written literally.
            var msg = string.Format("{0} {1}{2}", getCurMethodName(),svrt, args.Length > 0 ? string.Format(text, args) : text);
            LogServiceHelper.Intance.Write("hw", msg, "");
        }

        public void Message(EStoragePluginLogLevels logLevels, string text, params object[] args)
        {
            Message(text, args);
        }

        public void Warning(string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Warning);
            // Always formatted, so literal braces must be doubled even without arguments.
            var msg = string.Format(text, args);
            var prefix = string.Format("{0}{1}", svrt, msg);
            LogServiceHelper.Intance.Write("hw", prefix, "");
        }

        public void Error(string text, params object[] args)
        {
            var prefix = BuildPreamble(LoggerSeverity.Error);
            var msg = string.Format(text, args);
            // Same layout as Message: caller name, a space, preamble, then text.
            var msgPrefix = string.Format("{0} {1}{2}", getCurMethodName(), prefix, msg);
            LogServiceHelper.Intance.Write("hw", msgPrefix, "");
        }

        public void Exception(Exception ex, string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Error);
            var msg = string.Format(text, args);
            // ex.Message follows the text after a colon with no space; the stack trace is not
            // written.
            var msgPrefix = string.Format("{0}{1}:{2}", svrt, msg, ex.Message);
            LogServiceHelper.Intance.Write("hw", msgPrefix, "");
        }

        static string BuildPreamble(LoggerSeverity severity)
        {
            // Timestamp uses local time with day first; the thread id is padded to at least two
            // digits and the severity word is left-aligned in seven characters.
            var prefix = string.Format(
                "[{0}] <{1:D2}> {2,-7}",
                DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),
                Thread.CurrentThread.ManagedThreadId,
                SeverityToString(severity));
            return prefix;
        }

        static string SeverityToString(LoggerSeverity severity)
        {
            switch (severity)
            {
                case LoggerSeverity.Message:
                    return "Info";

                case LoggerSeverity.Warning:
                    return "Warning";

                case LoggerSeverity.Error:
                    return "Error";

                default:
                    return "Unknown";
            }
        }
        static string getCurMethodName()
        {
            StackTrace stackTrace = new StackTrace(true);
            // Index 2 skips this method and the logging method, so it names the logger's caller.
            return string.Format("{0}.{1}", stackTrace.GetFrame(2).GetMethod().ReflectedType.ToString(), stackTrace.GetFrame(2).GetMethod().Name.ToString());
        }
    }
}
