/*
 * Calls library pieces directly: the .pgp, .lin and .pat mergers, copying into a new folder,
 * listing edited files, expanding and encoding environment variables, the launch dialog, reading a
 * data file and parsing release keys. xUnit creates a new instance for each test, so every test
 * gets its own temporary folder, created in the constructor and deleted with all its contents in
 * Dispose. Write puts a file at a relative path inside that folder and creates its subfolders
 * first.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;
using Xunit;

namespace SettingsMigrator.Tests
{
    /// <summary>
    /// The library's own jobs and the rules they rest on, called in this process.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique, so tests running in parallel never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "migrator-" + Guid.NewGuid().ToString("N"));

        public LibraryTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, Encoding.Default);
            return path;
        }

        [Fact]
        public void PgpMergeAppendsNewAndChangedAliases()
        {
            // The source has a comment line, an alias A matching the destination's except for
            // spacing, a changed alias C and a new alias ZZ.
            string src = Write("old.pgp", "; aliases\nA, *ARC\nC, *CIRCLE\nZZ, *ZOOM\n");
            string dest = Write("new.pgp", "A,   *ARC\nC, *COPY");

            StringCollection added = new PGPFileMigrator().MigrateFile(src, dest);

            // A is skipped because only its spacing differs, while C is appended although the
            // destination already has a C, because its command differs. The added lines follow the
            // destination's own lines in source order, padded after the comma.
            Assert.Equal(new[] { "C", "ZZ" }, new[] { added[0], added[1] });
            Assert.Equal(2, added.Count);
            Assert.Equal(new[] { "A,   *ARC", "C, *COPY", "C,      *CIRCLE", "ZZ,      *ZOOM" }, File.ReadAllLines(dest));
        }

        [Fact]
        public void LinMergeSkipsDefinitionsThatDifferOnlyInSpaces()
        {
            // DASHED in the destination differs only in the spaces of its pattern line ("A, .5,
            // -.25" against "A,.5,-.25"), so only MINE is appended, together with its pattern
            // line.
            string src = Write("old.lin", ";; line types\n*DASHED,Dashed __ __\nA,.5,-.25\n*MINE,Mine\nA,1,-1\n");
            string dest = Write("new.lin", "*DASHED,Dashed __ __\nA, .5, -.25\n");

            StringCollection added = new LINFileMigrator().MigrateFile(src, dest);

            Assert.Equal("*MINE,Mine", Assert.Single(added));
            Assert.EndsWith("*MINE,Mine" + Environment.NewLine + "A,1,-1" + Environment.NewLine, File.ReadAllText(dest));
        }

        [Fact]
        public void PatMergeAppendsAChangedDefinition()
        {
            // Same name and header line but one number differs (.275 against .5), so the source
            // definition is appended.
            string src = Write("old.pat", "*ANGLE, Angle steel\n0, 0,0, 0,.275, .2,-.075\n");
            string dest = Write("new.pat", "*ANGLE, Angle steel\n0, 0,0, 0,.5, .2,-.075\n");

            StringCollection added = new PATFileMigrator().MigrateFile(src, dest);

            Assert.Single(added);
            // Two definitions leave two asterisks, so splitting gives three pieces.
            Assert.Equal(2, File.ReadAllText(dest).Split('*').Length - 1);
        }

        [Fact]
        public void CopyFilesToNewDirKeepsExistingAndSkipsSuppressedFiles()
        {
            // a.pat already exists in the new folder, aclt.pat is a suppressed name, notes.txt
            // does not match the pattern, and sub/b.pat exists only in the old folder.
            Write("old/a.pat", "old a");
            Write("old/aclt.pat", "lt");
            Write("old/notes.txt", "text");
            Write("old/sub/b.pat", "old b");
            Write("new/a.pat", "new a");

            StringCollection copied = FileMigrator.CopyFilesToNewDir(dir + "/old", dir + "/new", "*.pat", true);

            // Only the file name is returned; the file itself lands in new/sub, whose folder is
            // created for it.
            Assert.Equal("b.pat", Assert.Single(copied));
            Assert.Equal("old b", File.ReadAllText(dir + "/new/sub/b.pat"));
            Assert.Equal("new a", File.ReadAllText(dir + "/new/a.pat"));
            Assert.False(File.Exists(dir + "/new/aclt.pat"));
        }

        [Fact]
        public void EditedFileListerListsFilesWrittenAfterTheTime()
        {
            DateTime since = new DateTime(2020, 1, 1);
            // a.cuix is written at exactly the cut-off time, so it is not listed; c.mnu is later
            // but does not match the pattern.
            File.SetLastWriteTime(Write("a.cuix", ""), since);
            string edited = Write("sub/b.cuix", "");
            File.SetLastWriteTime(Write("sub/c.mnu", ""), since.AddDays(1));

            StringCollection files = EditedFileLister.GetFileList(dir, "*.cuix", since);

            // b.cuix lies in a subfolder and is still found; paths are compared in full form
            // because the lister may return them in another form.
            Assert.Equal(Path.GetFullPath(edited), Path.GetFullPath((string)Assert.Single(files)));
        }

        [Fact]
        public void EnvVarExpandsAndEncodesTheLongestValueFirst()
        {
            EnvVar vars = new EnvVar();
            vars.Add("InstallDir", @"C:\Prog\", true);
            // The expected results use support and not support2, so the second Add with false
            // leaves the first value for expansion.
            vars.Add("Support", @"%InstallDir%\support", true);
            vars.Add("Support", @"%InstallDir%\support2", false);

            Assert.Equal(@"C:\Prog\support\a.lin", vars.Expand(@"%Support%\a.lin"));
            // Matching ignores case, and the longer expanded support path is replaced before the
            // install folder it contains; variable names come out in lowercase.
            Assert.Equal(@"%support%\a.lin;%installdir%fonts", vars.Encode(@"c:\prog\SUPPORT\a.lin;C:\Prog\fonts"));
            // An unknown variable is left as it stands.
            Assert.Equal("%Unknown%", vars.Expand("%Unknown%"));
        }

        [Fact]
        public void LaunchDialogReturnsOkForLaunchAndCancelForCancel()
        {
            using (LaunchDialog dialog = new LaunchDialog())
            {
                // Clicking inside Shown lets ShowDialog return without a user; the test needs a
                // desktop session for Windows Forms.
                dialog.Shown += delegate { dialog.AcceptButton.PerformClick(); };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            using (LaunchDialog dialog = new LaunchDialog())
            {
                dialog.Shown += delegate { dialog.CancelButton.PerformClick(); };
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
        }

        [Fact]
        public void DataFileReadsABinaryValueAndWhatFollowsIt()
        {
            // The Comment element comes before the nodes, and the StringValue after the ByteValue
            // checks that reading goes on past a binary value; the test expects the base64 text as
            // bytes 1, 2, 3.
            string path = Write("data.xml", "<DataFileRoot><Comment>by hand</Comment><RegistryNode><NodeName>R\\Profiles</NodeName><Values>" +
                "<ByteValue><Name>Bin</Name><Value>AQID</Value><Files><FileName>f.pc3</FileName></Files></ByteValue>" +
                "<StringValue><Name>After</Name><Value>text</Value></StringValue>" +
                "</Values></RegistryNode></DataFileRoot>");
            // Together with the open stream below, which shares the file for reading only, this
            // makes DataFile succeed only if it opens the file for reading and lets others read it
            // too.
            File.SetAttributes(path, FileAttributes.ReadOnly);

            DataFile data;
            // Another reader that lets others only read the file, as a read-only file does.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                data = new DataFile(path);
            }

            MachineRegEntry node = (MachineRegEntry)data.RegNodes[0];
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])node.Values.FindWithName("Bin").Value);
            Assert.Equal("f.pc3", node.Values.FindWithName("Bin").Files[0]);
            Assert.Equal("text", node.Values.FindWithName("After").Value);
        }

        [Fact]
        public void ReleaseKeysParseIntoProductVersionTagAndLanguage()
        {
            ProductInfo info = new ProductInfo();
            // A key under Wow6432Node still parses: the release tag "5" comes back padded to "05",
            // the language is "409" and the version 16.2 comes from "R16.2".
            Assert.True(Migrator.getProductInfoFromRegistryString(@"SOFTWARE\Wow6432Node\Vendor\Product\R16.2\ACAD-5:409", info));
            Assert.Equal("Product", info.m_product);
            Assert.Equal(16.2, info.m_dVersion);
            Assert.Equal("05", info.m_productTag);
            Assert.Equal("409", info.m_languageTag);
            Assert.True(info.idEquals("acad"));

            // Fails when ACAD has no tag after a dash, and when the version part has no number.
            Assert.False(Migrator.getProductInfoFromRegistryString(@"SOFTWARE\Vendor\Product\R16.2\ACAD:409", new ProductInfo()));
            Assert.False(Migrator.getProductInfoFromRegistryString(@"SOFTWARE\Vendor\Product\Rx", new ProductInfo()));
            Assert.Equal(@"SOFTWARE\Vendor", Migrator.StripWOWFromCURegKey(@"SOFTWARE\Wow6432Node\Vendor"));
        }
    }
}
