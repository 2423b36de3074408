/*
 * Gives each test its own temporary folder and runs the programs under Mono as child processes in
 * it. HOME points to a per-user folder, so each user name gets its own current-user registry,
 * while MONO_REGISTRY_PATH points every process at one shared machine registry. Register and
 * Migrate both go through Run. Value then reads results straight from Mono's registry XML files,
 * and Read reads files from the shared folder. Dispose deletes everything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace SettingsMigrator.Tests
{
    /// <summary>
    /// A folder of its own for one test: the releases' folders, the machine registry and one home
    /// folder (so one current-user registry) for each user name. The programs run as child
    /// processes in it.
    /// </summary>
    internal class Sandbox : IDisposable
    {
        public const string OldKey = @"SOFTWARE\SampleVendor\SampleCAD\R16.2\ACAD-4001:409";
        public const string NewKey = @"SOFTWARE\SampleVendor\SampleCAD\R17.2\ACAD-7001:409";
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each sandbox gets a separate
        /// folder name under the temp path.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "migrator-" + Guid.NewGuid().ToString("N"));

        public Sandbox()
        {
            Directory.CreateDirectory(Root);
        }

        public string Folder { get { return Root + "/cad"; } }

        public static string Bin(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public string Run(string user, string exe, out int exitCode, params string[] args)
        {
            // Each argument is wrapped in double quotes so that paths with spaces stay one
            // argument. Quotes inside an argument are not escaped.
            string arguments = "\"" + Bin(exe) + "\"";
            foreach (string arg in args)
            {
                arguments += " \"" + arg + "\"";
            }
            ProcessStartInfo psi = new ProcessStartInfo("mono", arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.WorkingDirectory = Root;
            psi.EnvironmentVariables["HOME"] = Root + "/" + user;
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Root + "/machine";
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // Standard output and standard error come back as one string, with the output
                // first.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return output;
            }
        }

        public void Register(string user, string version, string release, bool older)
        {
            int code;
            // The flag goes as the word "older" or as an empty argument. Because Run quotes it,
            // the empty argument still keeps its position.
            Run(user, "ReleaseStandIn.exe", out code, Folder, version, release, older ? "older" : "");
            Xunit.Assert.Equal(0, code);
        }

        public string Migrate(string user, out int exitCode, params string[] args)
        {
            string[] all = new string[args.Length + 1];
            // Migration.xml from the test binaries folder always goes first, ahead of the caller's
            // arguments.
            all[0] = Bin("Migration.xml");
            args.CopyTo(all, 1);
            return Run(user, "SettingsMigrator.exe", out exitCode, all);
        }

        /// <summary>
        /// Reads a value of the user's registry from the files in which Mono keeps it.
        /// </summary>
        public object Value(string user, string key, string name)
        {
            // Follows Mono's file layout: the key is lowercased and its backslashes become
            // slashes. For example, OldKey becomes
            // software/samplevendor/samplecad/r16.2/acad-4001:409/values.xml under the user's
            // home.
            string file = Root + "/" + user + "/.mono/registry/CurrentUser/" +
                key.Replace('\\', '/').ToLowerInvariant() + "/values.xml";
            if (!File.Exists(file))
            {
                return null;
            }
            foreach (XElement value in XDocument.Load(file).Root.Elements("value"))
            {
                if ((string)value.Attribute("name") == name)
                {
                    // Only values typed "int" are parsed to an int. Every other type is returned
                    // as its raw text.
                    return (string)value.Attribute("type") == "int" ? (object)int.Parse(value.Value) : value.Value;
                }
            }
            return null;
        }

        public string Read(string path)
        {
            return File.ReadAllText(Folder + "/" + path);
        }

        public void Dispose()
        {
            // The recursive delete also removes every user home and the machine registry.
            Directory.Delete(Root, true);
        }
    }
}
