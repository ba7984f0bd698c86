/*
 * Declares three severity levels, Error, Warning and Message, with default values 0, 1 and 2.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger
{
    /// <summary>
    /// LoggerSeverity
    /// </summary>
    public enum LoggerSeverity
    {
        Error,
        Warning,
        Message
    }
}
