/*
 * Writes plugin log lines to the console, each starting with a preamble built by BuildPreamble:
 * local time, managed thread id and a severity word padded to seven characters. Message and Error
 * also put the caller's type and method name, read from the stack, in front of the preamble;
 * Warning and Exception do not. The overload of Message that takes log levels ignores them and
 * forwards to the plain one. Exception adds only the exception's Message after a colon, not its
 * stack trace or inner exceptions.
 */
using System;
using System.Threading;

using Cyleno.Backup.PublicStoragePlugin.Interaction;
using System.Diagnostics;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger
{
    internal sealed class HwConsolePluginLogger : IStoragePluginLogger
    {
        public void Message(string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Message);
            // Text is formatted only when arguments are given, so the braces of a plain text are
            // printed as is.
            Console.WriteLine("{0} {1}{2}", getCurMethodName(), svrt, args.Length > 0 ? string.Format(text, args) : text);
        }

        public void Message(EStoragePluginLogLevels logLevels, string text, params object[] args)
        {
            Message(text, args);
        }

        public void Warning(string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Warning);
            // Unlike Message, the text always goes through string.Format, so literal braces in it
            // must be doubled even when no arguments are given.
            var msg = string.Format(text, args);
            Console.WriteLine("{0}{1}", svrt, msg);
        }

        public void Error(string text, params object[] args)
        {
            var prefix = BuildPreamble(LoggerSeverity.Error);
            var msg = string.Format(text, args);
            Console.WriteLine("{0} {1}{2}", getCurMethodName(), prefix, msg);
        }

        public void Exception(Exception ex, string text, params object[] args)
        {
            var svrt = BuildPreamble(LoggerSeverity.Error);
            var msg = string.Format(text, args);
            // The layout is preamble, formatted text, a colon, then ex.Message, with no space
            // after the colon.
            Console.WriteLine("{0}{1}:{2}", svrt, msg, ex.Message);
        }

        static string BuildPreamble(LoggerSeverity severity)
        {
            // Example shape: thread 7 gives "<07>" and thread 123 gives "<123>". "Info" is
            // followed by three padding spaces, while "Warning" gets none, so the text that
            // callers append starts right after the padding.
            var prefix = string.Format(
                "[{0}] <{1:D2}> {2,-7}",
                DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),
                Thread.CurrentThread.ManagedThreadId,
                SeverityToString(severity));
            return prefix;
        }

        static string SeverityToString(LoggerSeverity severity)
        {
            // Any value outside the three known severities is written as "Unknown" instead of
            // throwing.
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
            // Frame 0 is this method and frame 1 is the logging method, so frame 2 is whoever
            // called the logger. When a call comes through the level-taking Message overload,
            // frame 2 is that overload, so the logger's own type and "Message" are reported.
            return string.Format("{0}.{1}", stackTrace.GetFrame(2).GetMethod().ReflectedType.ToString(), stackTrace.GetFrame(2).GetMethod().Name.ToString());
        }
    }
}
