/*
 * Parses the command line, opens an indented XML log and runs one of three jobs against the
 * release at the root key: it lists the earlier releases, migrates a chosen one into the release,
 * or moves settings through a data file. Program is the ILogXML handed to the Migrator, so every
 * entry goes into the one writer that Main opens. Main writes the root element before Run and
 * closes it in a finally block, so the log stays well-formed when Run returns early. Export
 * migrates from the release into a ProductInfo whose dataFile collects the settings and is then
 * saved; import loads that file and migrates from it into the release. Exit codes are 0 for
 * success, 1 for failure and 2 for bad usage.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.Custom
{
    /// <summary>
    /// Console start: lists the earlier releases found for the release at a root key, migrates one
    /// of them into it, or exports a release's settings to a data file and imports them from one.
    /// Each log entry is also written as an XML element into LogFileName.
    /// </summary>
    public class Program : ILogXML
    {
        private const string LogFileName = "MigrationLog.xml";
        /// <summary>
        /// Set by Main before Run, so LogXMLElement can only write while the MigrationLog root
        /// element is open.
        /// </summary>
        private XmlWriter m_logWriter;

        public void LogXMLElement(LogOperation operation, LogCategory category, string sMessage)
        {
            // Each entry becomes an Entry element with Operation and Category attributes;
            // WriteString escapes any markup characters in the message.
            m_logWriter.WriteStartElement("Entry");
            m_logWriter.WriteAttributeString("Operation", operation.ToString());
            m_logWriter.WriteAttributeString("Category", category.ToString());
            m_logWriter.WriteString(sMessage);
            m_logWriter.WriteEndElement();
        }

        public static int Main(string[] args)
        {
            // Only the argument count is checked here, for example "rules.xml KEY" to list,
            // "rules.xml KEY 1" to migrate, or "rules.xml KEY -export out.xml"; Run checks the
            // form of each argument.
            if (args.Length < 2 || args.Length > 4)
            {
                Console.WriteLine("Usage: <rules file> <root key> [<number> | -export <data file> | -import <data file>]");
                return 2;
            }
            Program log = new Program();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // A relative name, so the log lands in the working directory and replaces the previous
            // run's log.
            log.m_logWriter = XmlWriter.Create(LogFileName, settings);
            log.m_logWriter.WriteStartElement("MigrationLog");
            try
            {
                return Run(args, log);
            }
            finally
            {
                // Runs even when Run throws, so the root element is closed before the exception
                // leaves Main.
                log.m_logWriter.WriteEndElement();
                log.m_logWriter.Close();
            }
        }

        private static int Run(string[] args, Program log)
        {
            string rulesFile = args[0];
            string rootKey = args[1];
            Migrator migrator = new Migrator(log);
            ProfileMigrator profileMigrator = new ProfileMigrator(rulesFile);

            // Four arguments with any other third word fall through to the list path, where the
            // argument count check rejects them.
            if (args.Length == 4 && (args[2] == "-export" || args[2] == "-import"))
            {
                ProductInfo release = new ProductInfo();
                if (!Migrator.getProductInfoFromRegistryString(rootKey, release))
                {
                    Console.WriteLine("{0} is not a release key.", rootKey);
                    return 1;
                }
                ProductInfo dataInfo = new ProductInfo();
                // dataInfo is the data-file side of the migration and has the Machine type in both
                // directions.
                dataInfo.m_migrationType = ProductInfo.MigrationType.Machine;
                if (args[2] == "-export")
                {
                    // For export the data-file side describes the same release, so its root key
                    // matches the source's; nodes are then recorded into a fresh DataFile.
                    Migrator.getProductInfoFromRegistryString(rootKey, dataInfo);
                    dataInfo.dataFile = new DataFile();
                    // The release is the source here; on failure the method returns before SaveAs,
                    // so no data file is written.
                    if (!profileMigrator.Migrate(release, dataInfo, rootKey, Console.WriteLine))
                    {
                        return 1;
                    }
                    dataInfo.dataFile.SetProductInfo(release);
                    dataInfo.dataFile.SetSourceVariables(release.EnvVars);
                    dataInfo.dataFile.SaveAs(args[3]);
                    return 0;
                }
                if (!File.Exists(args[3]))
                {
                    Console.WriteLine("The data file {0} was not found.", args[3]);
                    return 1;
                }
                try
                {
                    dataInfo.dataFile = new DataFile(args[3]);
                    // Version is stored as text such as "R16.2": Remove(0, 1) drops the first
                    // character and the invariant culture parses "16.2" as 16.2 whatever the
                    // machine's decimal separator; a bad version lands in the catch below.
                    dataInfo.m_dVersion = Convert.ToDouble(dataInfo.dataFile.Version.Remove(0, 1),
                        CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Console.WriteLine("The data file {0} can't be read: {1}", args[3], e.Message);
                    return 1;
                }
                dataInfo.PostProcessDataFile();
                // The direction is reversed from export: the data file is the source and the
                // release is the destination.
                return profileMigrator.Migrate(dataInfo, release, rootKey, Console.WriteLine) ? 0 : 1;
            }

            // Null means the key is not a release key; an empty list means it is one but no
            // earlier release was found.
            ArrayList installedApps = migrator.GetInstalledAppList(rootKey);
            if (installedApps == null)
            {
                Console.WriteLine("{0} is not a release key.", rootKey);
                return 1;
            }
            if (args.Length == 2)
            {
                if (installedApps.Count == 0)
                {
                    Console.WriteLine("No earlier release was found.");
                }
                for (int i = 0; i < installedApps.Count; i++)
                {
                    // The list is numbered from 1, and a later run passes that number to pick
                    // installedApps[number - 1].
                    Console.WriteLine("{0}. {1}", i + 1, installedApps[i]);
                }
                return 0;
            }
            int number;
            // Rejects a fourth argument that was not a flag, text that is not a number, and
            // numbers outside 1 to Count; for example "2" with one earlier release listed.
            if (args.Length != 3 || !int.TryParse(args[2], out number) || number < 1 || number > installedApps.Count)
            {
                Console.WriteLine("{0} is not a number on the list of earlier releases.", args[2]);
                return 1;
            }
            // destProductInfo is read from the same migrator after GetInstalledAppList has run for
            // this root key.
            return profileMigrator.Migrate((ProductInfo)installedApps[number - 1], migrator.destProductInfo(),
                rootKey, Console.WriteLine) ? 0 : 1;
        }
    }
}
