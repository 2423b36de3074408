/*
 * Runs the program end to end: Sandbox registers releases for a named user, runs the program as a
 * child process and reads back registry values, files and the log. In most tests release 16.2 is
 * registered with the older user changes as the earlier release and 17.2 as the current one. Each
 * test builds its own sandbox and disposes of it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SettingsMigrator.Tests
{
    /// <summary>
    /// The program's jobs, run as a user runs them: the stand-in registers the releases, the
    /// program runs as a child process, and the test reads the registry and folders it left.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly Sandbox box = new Sandbox();
        /// <summary>
        /// Profile paths under the current release's key, so tests append a profile and subkey
        /// name.
        /// </summary>
        private const string Profiles = Sandbox.NewKey + @"\Profiles\";
        /// <summary>
        /// Name of the backup profile that receives the current release's own unnamed profile.
        /// </summary>
        private const string Backup = "<<SampleCAD R17.2 Unnamed Profile>>";

        public void Dispose()
        {
            box.Dispose();
        }

        /// <summary>
        /// The default support path written for a release registered without user changes; the
        /// folder uses "/" and the parts below it use backslashes, as the release tool joins them.
        /// </summary>
        private string NewDefaultSupportPath()
        {
            string root = box.Folder + "/R17.2";
            return root + @"\Roaming\support;" + root + @"\Install\support;" + root + @"\Install\fonts;" +
                root + @"\Install\help;" + root + @"\Install\express";
        }

        [Fact]
        public void ListsOnlyTheEarlierReleases()
        {
            // 16.2 comes before and 18.0 after the current 17.2, so only 16.2 is listed, with its
            // product name and language.
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);
            box.Register("user", "18.0", "8001", false);

            int code;
            string output = box.Migrate("user", out code, Sandbox.NewKey);

            Assert.Equal(0, code);
            Assert.Equal("1. SampleCAD R16.2 - English", output.Trim());
        }

        [Fact]
        public void ListsAndMigratesAReleaseRegisteredUnderWow6432Node()
        {
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);
            // A 32-bit install on a 64-bit system keeps its machine keys under Wow6432Node.
            Directory.CreateDirectory(box.Root + "/machine/LocalMachine/software/wow6432node");
            Directory.Move(box.Root + "/machine/LocalMachine/software/samplevendor",
                box.Root + "/machine/LocalMachine/software/wow6432node/samplevendor");
            string key = Sandbox.NewKey.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\");

            int code;
            Assert.Equal("1. SampleCAD R16.2 - English", box.Migrate("user", out code, key).Trim());
            // The code checked below is from the migration run, because this call overwrites the
            // one from the listing run.
            box.Migrate("user", out code, key, "1");

            Assert.Equal(0, code);
            Assert.Equal(12, box.Value("user", Profiles + @"Drafting\General", "DefaultFormatForSave"));
            Assert.Equal(50000, box.Value("user", Sandbox.NewKey + @"\FixedProfile\General", "MaxHatch"));
        }

        [Fact]
        public void RejectsAnUnknownKeyNumberOrDataFile()
        {
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);
            int code;

            // A key that is not a release key, a number beyond the one-entry list, a missing data
            // file and a truncated one each print their own message and exit with a nonzero code.
            Assert.Contains("is not a release key", box.Migrate("user", out code, @"SOFTWARE\SampleVendor"));
            Assert.NotEqual(0, code);
            Assert.Contains("2 is not a number on the list", box.Migrate("user", out code, Sandbox.NewKey, "2"));
            Assert.NotEqual(0, code);
            Assert.Contains("was not found", box.Migrate("user", out code, Sandbox.NewKey, "-import", box.Root + "/none.xml"));
            Assert.NotEqual(0, code);
            File.WriteAllText(box.Root + "/broken.xml", "<DataFileRoot>");
            Assert.Contains("can't be read", box.Migrate("user", out code, Sandbox.NewKey, "-import", box.Root + "/broken.xml"));
            Assert.NotEqual(0, code);
        }

        [Fact]
        public void MigratesTheOlderReleaseIntoTheCurrentOne()
        {
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);

            int code;
            // "1" picks 16.2, the only earlier release.
            string output = box.Migrate("user", out code, Sandbox.NewKey, "1");

            Assert.Equal(0, code);
            // The search path keeps the current release's folders and adds the user's own one.
            Assert.Equal(NewDefaultSupportPath() + ";" + box.Folder + @"/R16.2\Custom Support",
                box.Value("user", Profiles + @"<<Unnamed Profile>>\General", "ACAD"));
            // 2004 from a release before 17 becomes 2007; R14 becomes 2000 and the user is told.
            Assert.Equal(36, box.Value("user", Profiles + @"<<Unnamed Profile>>\General", "DefaultFormatForSave"));
            Assert.Equal(12, box.Value("user", Profiles + @"Drafting\General", "DefaultFormatForSave"));
            Assert.Contains("cannot save in the R13 or R14 format", output);
            // The older release's MaxHatch of 50000 replaces the current release's 10000.
            Assert.Equal(50000, box.Value("user", Sandbox.NewKey + @"\FixedProfile\General", "MaxHatch"));
            // A release before 17.1 keeps the current main dictionary.
            Assert.Null(box.Value("user", Sandbox.NewKey + @"\FixedProfile\Editor Configuration", "MainDictionary"));
            // The user's own plotter file is copied in, and the current release's same-named plot
            // style and template now hold the older release's text.
            Assert.Equal("user plotter R16.2", box.Read("R17.2/Roaming/Plotters/My Plotter.pc3"));
            Assert.Equal("plot style R16.2", box.Read("R17.2/Roaming/Plot Styles/monochrome.ctb"));
            Assert.Equal("template R16.2", box.Read("R17.2/Local/Template/drawing.dwt"));

            // The program writes its log in its working directory, which the sandbox sets to
            // box.Root.
            XElement log = XDocument.Load(box.Root + "/MigrationLog.xml").Root;
            Assert.Contains(log.Elements("Entry"), e => (string)e.Attribute("Category") == "FileCopy" &&
                e.Value.EndsWith(@"Plotters/My Plotter.pc3"));
            // Migrated profile names appear in the log in lowercase.
            Assert.Contains(log.Elements("Entry"), e => (string)e.Attribute("Category") == "ProfileMigrated" &&
                e.Value.EndsWith("drafting"));
        }

        [Fact]
        public void BacksUpTheCurrentUnnamedProfileOnlyOnce()
        {
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);

            int code;
            // The first run backs up the current release's unnamed profile before migrating over
            // it; the second run must not replace that backup with the migrated profile.
            box.Migrate("user", out code, Sandbox.NewKey, "1");
            Assert.Equal(NewDefaultSupportPath() + ";" + box.Folder + @"/R16.2\Custom Support",
                box.Value("user", Profiles + @"<<Unnamed Profile>>\General", "ACAD"));
            box.Migrate("user", out code, Sandbox.NewKey, "1");

            // The backup holds the current release's own profile, not the one migrated first.
            Assert.Equal(0, code);
            Assert.DoesNotContain("Custom Support", (string)box.Value("user", Profiles + Backup + @"\General", "ACAD"));
            // 36 is the current release's own save format; the migrated unnamed profile also has
            // 36 because its format of 24 is raised.
            Assert.Equal(36, box.Value("user", Profiles + Backup + @"\General", "DefaultFormatForSave"));
            Assert.Equal(36, box.Value("user", Profiles + @"<<Unnamed Profile>>\General", "DefaultFormatForSave"));
        }

        [Fact]
        public void KeepsTheCurrentReleasesOwnSearchFolders()
        {
            box.Register("user", "16.2", "4001", true);
            // Both releases are registered with user changes, so 17.2 has a Custom Support folder
            // of its own, which comes first, before the defaults and the older release's folder.
            box.Register("user", "17.2", "7001", true);

            int code;
            box.Migrate("user", out code, Sandbox.NewKey, "1");

            // The search path starts from the current release's own one, read from its backup.
            Assert.Equal(0, code);
            Assert.Equal(box.Folder + @"/R17.2\Custom Support;" + NewDefaultSupportPath() + ";" + box.Folder + @"/R16.2\Custom Support",
                box.Value("user", Profiles + @"<<Unnamed Profile>>\General", "ACAD"));
        }

        [Fact]
        public void ARulesFileThatIsNotXmlPrintsTheSyntaxError()
        {
            box.Register("user", "16.2", "4001", true);
            box.Register("user", "17.2", "7001", false);
            File.WriteAllText(box.Root + "/rules.xml", "<Migration><AppProfile>");

            int code;
            // Run starts the program directly with an explicit rules file, which here is truncated
            // XML, and the message names that file.
            string output = box.Run("user", "SettingsMigrator.exe", out code, box.Root + "/rules.xml", Sandbox.NewKey, "1");

            Assert.NotEqual(0, code);
            Assert.Contains("The migration file " + box.Root + "/rules.xml has a syntax error", output);
        }

        [Fact]
        public void ExportsTheReleaseSettingsToADataFile()
        {
            box.Register("user", "16.2", "4001", true);

            int code;
            // Export needs only the release being exported; no current release is registered.
            box.Migrate("user", out code, Sandbox.OldKey, "-export", box.Root + "/settings.xml");

            Assert.Equal(0, code);
            XElement root = XDocument.Load(box.Root + "/settings.xml").Root;
            // The version is stored with its leading letter, the form that import strips before
            // parsing.
            Assert.Equal("R16.2", (string)root.Element("ProductInfo").Element("Version"));
            XElement general = root.Elements("RegistryNode").Single(n =>
                ((string)n.Element("NodeName")).EndsWith(@"\Profiles\drafting\general"));
            XElement plotters = general.Descendants("StringValue").Single(v => (string)v.Element("Name") == "PrinterConfigDir");
            // A folder value carries the list of files it refers to, here including the user's
            // plotter.
            Assert.Contains(plotters.Element("Files").Elements("FileName"), f => f.Value.EndsWith("My Plotter.pc3"));
            Assert.Contains(general.Descendants("DWordValue"), v =>
                (string)v.Element("Name") == "DefaultFormatForSave" && (string)v.Element("Value") == "8");
            Assert.Contains(root.Elements("RegistryNode"), n =>
                ((string)n.Element("NodeName")).EndsWith(@"\FixedProfile\General"));
        }

        [Fact]
        public void ImportsAnExportedFileUnderAFreshUser()
        {
            // Different users keep the releases apart, so the import can only use what the data
            // file holds.
            box.Register("old user", "16.2", "4001", true);
            int code;
            box.Migrate("old user", out code, Sandbox.OldKey, "-export", box.Root + "/settings.xml");
            box.Register("new user", "17.2", "7001", false);
            // A node missing from the data file is skipped, and the current one kept.
            XDocument data = XDocument.Load(box.Root + "/settings.xml");
            // Without this node, CustomDictionary keeps the current release's "user.cus" instead
            // of the older "sample.cus".
            data.Root.Elements("RegistryNode").Single(n => ((string)n.Element("NodeName")).EndsWith(@"\Editor Configuration")).Remove();
            data.Save(box.Root + "/settings.xml");

            box.Migrate("new user", out code, Sandbox.NewKey, "-import", box.Root + "/settings.xml");

            Assert.Equal(0, code);
            Assert.Equal(NewDefaultSupportPath() + ";" + box.Folder + @"/R16.2\Custom Support",
                box.Value("new user", Profiles + @"<<Unnamed Profile>>\General", "ACAD"));
            // Folder values point to the current release's own folders, not to the older
            // release's.
            Assert.Equal(box.Folder + @"/R17.2\Roaming\Plot Styles",
                box.Value("new user", Profiles + @"Drafting\General", "PrinterStyleSheetDir"));
            Assert.Equal(12, box.Value("new user", Profiles + @"Drafting\General", "DefaultFormatForSave"));
            Assert.Equal("plot style R16.2", box.Read("R17.2/Roaming/Plot Styles/monochrome.ctb"));
            // Unlike a direct migration, the imported plotter lands in a "PC3 Files" subfolder
            // named after the product under Plotters.
            Assert.Equal("user plotter R16.2", box.Read("R17.2/Roaming/Plotters/SampleCAD R17.2 PC3 Files/My Plotter.pc3"));
            Assert.Equal("user.cus", box.Value("new user", Sandbox.NewKey + @"\FixedProfile\Editor Configuration", "CustomDictionary"));
        }
    }
}
