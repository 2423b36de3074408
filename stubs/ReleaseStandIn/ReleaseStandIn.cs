// Stand-in for the installed CAD product whose settings are migrated; the product itself is not
// rebuilt. It registers one release the way its installer and its user would, and lays out the
// release's folders with a few sample files:
//   ReleaseStandIn <folder> <version> <release> [older]
// e.g. "ReleaseStandIn /tmp/cad 16.2 4001 older" registers
//   HKLM and HKCU SOFTWARE\SampleVendor\SampleCAD\R16.2\ACAD-4001:409
// with its folders under /tmp/cad/R16.2. "older" adds the user changes that a migration acts on:
// a second named profile, an extra folder on the support path, an older save format and a
// plotter file of its own.
using System;
using System.IO;
using Microsoft.Win32;

namespace ReleaseStandIn
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: ReleaseStandIn <folder> <version> <release> [older]");
                return 2;
            }
            bool older = args.Length > 3 && args[3] == "older";
            string baseDir = args[0].TrimEnd('/') + "/R" + args[1];
            string installDir = baseDir + "\\Install\\";
            string roamableDir = baseDir + "\\Roaming\\";
            string localDir = baseDir + "\\Local\\";
            string productName = "SampleCAD R" + args[1];
            string rootKey = "SOFTWARE\\SampleVendor\\SampleCAD\\R" + args[1] + "\\ACAD-" + args[2] + ":409";

            RegistryKey key = Registry.LocalMachine.CreateSubKey(rootKey);
            key.SetValue("ProductName", productName);
            key.SetValue("Language", "English");
            key.SetValue("ACADLocation", installDir);
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(rootKey);
            key.SetValue("RoamableRootFolder", roamableDir);
            key.SetValue("LocalRootFolder", localDir);
            key.Close();

            string supportPath = roamableDir + "support;" + installDir + "support;" + installDir + "fonts;" +
                installDir + "help;" + installDir + "express";
            string customSupport = baseDir + "\\Custom Support";
            WriteProfile(rootKey, "<<Unnamed Profile>>", older ? supportPath + ";" + customSupport : supportPath,
                roamableDir, localDir, older ? 24 : 36);
            if (older)
            {
                WriteProfile(rootKey, "Drafting", supportPath, roamableDir, localDir, 8);
            }
            key = Registry.CurrentUser.CreateSubKey(rootKey + "\\Profiles");
            key.SetValue("", "<<Unnamed Profile>>");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(rootKey + "\\FixedProfile\\General");
            key.SetValue("MaxHatch", older ? 50000 : 10000);
            key.Close();
            key = Registry.CurrentUser.CreateSubKey(rootKey + "\\FixedProfile\\Editor Configuration");
            key.SetValue("MainDictionary", "enu");
            key.SetValue("CustomDictionary", older ? "sample.cus" : "user.cus");
            key.Close();

            foreach (string dir in new string[] { roamableDir + "support", installDir + "support", installDir + "fonts",
                installDir + "help", installDir + "express", roamableDir + "Plotters\\PMP Files", localDir + "Template" })
            {
                Directory.CreateDirectory(dir);
            }
            Directory.CreateDirectory(roamableDir + "Plot Styles");
            File.WriteAllText(roamableDir + "Plotters\\Default Plotter.pc3", "plotter R" + args[1]);
            File.WriteAllText(roamableDir + "Plot Styles\\monochrome.ctb", "plot style R" + args[1]);
            File.WriteAllText(roamableDir + "Plot Styles\\named.stb", "named plot style R" + args[1]);
            File.WriteAllText(localDir + "Template\\drawing.dwt", "template R" + args[1]);
            if (older)
            {
                Directory.CreateDirectory(customSupport);
                File.WriteAllText(roamableDir + "Plotters\\My Plotter.pc3", "user plotter R" + args[1]);
            }
            Console.WriteLine(rootKey);
            return 0;
        }

        private static void WriteProfile(string rootKey, string profile, string supportPath,
            string roamableDir, string localDir, int saveFormat)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(rootKey + "\\Profiles\\" + profile + "\\General");
            key.SetValue("ACAD", supportPath);
            key.SetValue("PrinterConfigDir", roamableDir + "Plotters");
            key.SetValue("PrinterStyleSheetDir", roamableDir + "Plot Styles");
            key.SetValue("PrinterDescDir", roamableDir + "Plotters\\PMP Files");
            key.SetValue("TemplatePath", localDir + "Template");
            key.SetValue("DefaultFormatForSave", saveFormat);
            key.Close();
        }
    }
}
