namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// What a log entry concerns: a registry or file change, or a plain message.
    /// </summary>
    public enum LogOperation { Registry, Message }

    /// <summary>
    /// The kind of a log entry.
    /// </summary>
    public enum LogCategory { Error, FileCopy, GeneralInfo, ProfileMigrated }

    /// <summary>
    /// Receives each entry of the migration log; the program that starts the migration hands one
    /// to the Migrator.
    /// </summary>
    public interface ILogXML
    {
        void LogXMLElement(LogOperation operation, LogCategory category, string sMessage);
    }
}
