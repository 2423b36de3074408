/*
 * Merges definition entries from one text file into another. Each file is parsed into a table: the
 * key is the text before the first comma of a header line starting with "*", and the value is the
 * lines that follow it. MigrateFile parses the source, also keeping its header lines in order,
 * then parses the destination. It then appends to the destination each source entry that is
 * missing there or differs apart from spaces, and returns the headers it appended.
 * CopyFilesToNewDir is a separate helper that copies matching files into a new folder tree without
 * overwriting.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public abstract class FileMigrator
    {
        /// <summary>
        /// Both tables are built before the destination is opened for appending, since
        /// CompareAndAppendNewValues writes to destFileName.
        /// </summary>
        public virtual StringCollection
            MigrateFile(string srcFileName, string destFileName)
        {
            ArrayList OldLTypes = new ArrayList();
            Hashtable OldDataHashTable =
                PopulateHashTable(srcFileName, OldLTypes);

            Hashtable NewDataHashTable =
                PopulateHashTable(destFileName, null);

            return CompareAndAppendNewValues(OldDataHashTable,
                NewDataHashTable, OldLTypes, destFileName);
        }

        /// <summary>
        /// Returns an empty table when the file cannot be opened. Outside entries, lines starting
        /// with ";" or no longer than two characters are skipped. When OldLTypes is given, it is
        /// cleared and then receives each accepted header line in file order.
        /// </summary>
        protected Hashtable PopulateHashTable(string sFileName,
            ArrayList OldLTypes)
        {
            Hashtable DataHashTable;
            DataHashTable = new Hashtable();

            if (OldLTypes != null)
            {
                OldLTypes.Clear();
            }

            StreamReader InStream;
            try
            {
                InStream = new StreamReader(sFileName, Encoding.Default);
            }
            catch
            {
                return DataHashTable;
            }

            string sKey = "";
            string sValue = "";
            string sGarbage = "";

            try
            {
                sKey = InStream.ReadLine();
            }
            catch(Exception)
            {
            }

            while (sKey != null)
            {
                if (!sKey.StartsWith(";") && sKey.Length > 2)
                {
                    if (sKey.TrimStart(' ').StartsWith("*"))
                    {
                        // The first line after a header joins the value unconditionally. Later
                        // lines are added, joined by CRLF, until end of file, a ";" line, a short
                        // line or another line starting with "*".
                        sGarbage = InStream.ReadLine();
                        sValue += sGarbage;

                        sGarbage = InStream.ReadLine();
                        while (sGarbage != null &&
                            !sGarbage.StartsWith(";") &&
                            sGarbage.Length > 2 &&
                            !sGarbage.StartsWith("*"))
                        {
                            sValue += ("\r\n" + sGarbage);
                            sGarbage = InStream.ReadLine();
                        }
                        try
                        {
                            // Example: the header "*DASH,Dashed line" gives the key "*DASH". A
                            // header without a comma makes Substring throw, and a repeated key
                            // makes Add throw. Both are caught below, so such entries are dropped
                            // and the first of any duplicate keys wins.
                            DataHashTable.Add(
                                sKey.Substring(0, sKey.IndexOf(",")).Trim(),
                                sValue);

                            // The header is recorded only after Add succeeds, so every line in
                            // OldLTypes has a key in the table.
                            if (OldLTypes != null)
                            {
                                OldLTypes.Add(sKey);
                            }
                        }
                        catch (Exception)
                        {
                            // The line that ended the block becomes the next candidate, and
                            // continue skips the ReadLine at the bottom, so a header directly
                            // after an entry is not lost; the success path below does the same.
                            sKey = "";
                            sKey = sGarbage;
                            sValue = "";
                            continue;
                        }

                        sKey = "";
                        sKey = sGarbage;
                        sValue = "";
                        continue;
                    }
                }
                sKey = InStream.ReadLine();
            }
            InStream.Close();
            return DataHashTable;
        }

        /// <summary>
        /// Appends to Newfilename, in OldLTypes order, each old entry whose key is absent from
        /// NewHashTable or whose value differs once all spaces are removed. For each, it writes the
        /// original header line and then the old value, and it returns those header lines.
        /// </summary>
        protected StringCollection
            CompareAndAppendNewValues(Hashtable OldHashTable,
            Hashtable NewHashTable, ArrayList OldLTypes,
            string Newfilename)
        {
            char[] delimiterChars = { ' ' };
            StringCollection oColMigratedItems = new StringCollection();
            StreamWriter FileWriter = new StreamWriter(Newfilename, true, Encoding.Default);
            foreach (string nexttype in OldLTypes)
            {
                if (NewHashTable.ContainsKey(
                    nexttype.Substring(0, 
                        nexttype.IndexOf(",")).Trim()))
                {
                    StringBuilder temp1 = new StringBuilder();
                    StringBuilder temp2 = new StringBuilder();

                    // Splitting on spaces and rejoining strips every space, so "A,.5, -.25" and
                    // "A, .5,-.25" compare equal; line breaks still count.
                    foreach (string s in OldHashTable[
                        nexttype.Substring(0, 
                        nexttype.IndexOf(",")).Trim()].ToString().Split(
                        delimiterChars))
                    {
                        temp1.Append(s);
                    }

                    foreach (string s in NewHashTable[
                        nexttype.Substring(0,
                        nexttype.IndexOf(",")).Trim()].ToString().Split(
                        delimiterChars))
                    {
                        temp2.Append(s);
                    }

                    // The comparison is ordinal, so a difference in case alone causes an append.
                    if (!temp1.ToString().Equals(temp2.ToString()))
                    {
                        FileWriter.WriteLine(nexttype);
                        FileWriter.WriteLine(OldHashTable[
                            nexttype.Substring(0, 
                            nexttype.IndexOf(",")).Trim()]);
                        oColMigratedItems.Add(nexttype);
                    }
                }
                else
                {
                    // Entries the destination lacks are always appended.
                    FileWriter.WriteLine(nexttype);
                    FileWriter.WriteLine(OldHashTable[
                        nexttype.Substring(0,
                        nexttype.IndexOf(",")).Trim()]);
                    oColMigratedItems.Add(nexttype);
                }
            }
            FileWriter.Close();
            return oColMigratedItems;
        }

        /// <summary>
        /// This function copies files with specified extention from original folders
        /// to clean folders. If any directory exists in the original folders hierarchy
        /// then they are also recursively copied.
        /// </summary>
        public static StringCollection CopyFilesToNewDir(string
            oldDir, string newDir, string fileExtension,
            bool bRecursive)
        {
            // Copies files matching the fileExtension search pattern from oldDir to newDir,
            // creating newDir if it is missing. Returns the copied file names without folder
            // parts, including names from subfolders when bRecursive is set.
            DirectoryInfo Dir = new DirectoryInfo(oldDir);
            FileInfo[] CurFiles = Dir.GetFiles(fileExtension);
            StringCollection NewFiles = new StringCollection();
            StringCollection toBeSupressedFiles =
                new StringCollection();
            toBeSupressedFiles.AddRange(new string[]{"aclt.", "acltiso."});
            string FilePrefix;
            if (!Directory.Exists(newDir))
            {
                Directory.CreateDirectory(newDir);
            }
            foreach (FileInfo curFile in CurFiles)
            {
                // The prefix runs through the first dot: "ACLT.lin" gives "aclt." after ToLower
                // and is suppressed, while a name with no dot gives an empty prefix.
                FilePrefix = curFile.Name.Substring(0,
                    curFile.Name.IndexOf(".") + 1);
                // Files already present in the target are left alone, so nothing is overwritten
                // and they are not reported.
                if (!File.Exists(newDir + "\\" + curFile.Name)
                    && !toBeSupressedFiles.Contains(
                    FilePrefix.ToLower()))
                {
                    curFile.CopyTo(newDir + "\\" + curFile.Name);
                    NewFiles.Add(curFile.Name);
                }
            }

            if (bRecursive)
            {
                DirectoryInfo[] subDirs = Dir.GetDirectories();
                foreach (DirectoryInfo subDir in subDirs)
                {
                    // Paths are joined with a backslash, and the recursive call creates each
                    // target subfolder even when it copies no files into it.
                    StringCollection NewSubFiles = CopyFilesToNewDir(
                        oldDir + "\\" + subDir.Name,
                        newDir + "\\" + subDir.Name,
                        fileExtension, true);
                    foreach(string subDirFile in NewSubFiles)
                    {
                        NewFiles.Add(subDirFile);
                    }
                }
            }
            return NewFiles;
        }
    }   
}
