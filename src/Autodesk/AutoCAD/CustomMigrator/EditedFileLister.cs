/*
 * Recursively collects the paths of files under a folder that match a search pattern and were last
 * written strictly after a given time. GetFileList creates the collection, and GetFiles fills it
 * depth-first, checking a folder's own files before it descends into each subfolder.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public class EditedFileLister
    {
        protected EditedFileLister() { }
        public static StringCollection GetFileList(string
            sBasePath, string sSearchPattern, DateTime dtSince)
        {
            StringCollection colFileNames = new StringCollection();
            GetFiles(sBasePath, sSearchPattern, dtSince, colFileNames);
            return colFileNames;
        }
        private static void GetFiles(string sPath, string
            sSearchPattern, DateTime dtSince,
            StringCollection collFileNames)
        {
            string[] asFiles = Directory.GetFiles(sPath, sSearchPattern);
            foreach (string sFile in asFiles)
            {
                // Compare > 0 keeps only strictly newer files, so a file written exactly at
                // dtSince is left out.
                if (DateTime.Compare(File.GetLastWriteTime(sFile),
                    dtSince) > 0)
                {
                    collFileNames.Add(sFile);
                }
            }

            asFiles = Directory.GetDirectories(sPath);
            foreach (string sFile in asFiles)
            {
                GetFiles(sFile, sSearchPattern, dtSince, collFileNames);
            }
        }
    }
}
