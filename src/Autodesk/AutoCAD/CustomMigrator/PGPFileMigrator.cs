/*
 * Merges command aliases from an older program-parameter file into a newer one by appending to the
 * destination file. Both files are parsed into NameValueCollections mapping an alias to a value
 * beginning with an asterisk. Each alias from the old file whose last definition differs from the
 * new file's, or which the new file lacks, is appended as a new line. The keys written are
 * returned.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Text;

namespace Autodesk.AutoCAD.CustomMigrator
{       
    public class PGPFileMigrator : FileMigrator
	{

        /// <summary>
        /// Parsing the destination before appending to it matters: the comparison runs against the
        /// file's original content.
        /// </summary>
        public override StringCollection MigrateFile(string srcPgpFile, string destPgpFile)
        {
            NameValueCollection oldList = PopulateNameValueCollection(srcPgpFile);
            NameValueCollection newList = PopulateNameValueCollection(destPgpFile);
            return CompareAndAppendNewValues(oldList, newList, destPgpFile);
        }

        /// <summary>
        /// Appends to newFileName, opened with Encoding.Default, and returns the aliases it wrote.
        /// </summary>
        private StringCollection
            CompareAndAppendNewValues(NameValueCollection oldList,
            NameValueCollection newList,
            string newFileName)
        {
            char[] delimiterChar = { ',' };
            string outString = "", sOldVal= "", sNewVal= "", endLine= "";
            StringCollection bAddedKeys = new StringCollection();
            StreamReader reader = new StreamReader(newFileName, true);

            // Reads through to the last line only to learn whether it has text; if so, a line
            // break is written first so appended entries start on a fresh line. An empty file gets
            // none.
            while (null != (outString = reader.ReadLine()))
            {
                sOldVal = outString;                
            }
            reader.Close(); 

            StreamWriter writer = new StreamWriter(newFileName, true, Encoding.Default);

            if (sOldVal.Length > 0)
                writer.WriteLine();


            foreach (string sTmpKeyVal in oldList.AllKeys)
            {
                if ((newList[sTmpKeyVal] == null) ||
                    ((newList[sTmpKeyVal] != null) && (!oldList[sTmpKeyVal].Equals(newList[sTmpKeyVal]))))
                {

                    // NameValueCollection joins repeated keys with commas, so the last segment is
                    // the alias's last definition in the file. Example: C, *CIRCLE then C, *COPY
                    // store *CIRCLE,*COPY, and *COPY is compared. A missing new entry becomes an
                    // empty string.
                    outString = "" + oldList[sTmpKeyVal];
                    foreach (string s in outString.Split(delimiterChar))
                    {
                        endLine = "" + s;
                    }
                    sOldVal = "" + endLine;

                    outString = "" + newList[sTmpKeyVal];
                    foreach (string s in outString.Split(delimiterChar))
                    {
                        endLine = "" + s;
                    }
                    sNewVal = "" + endLine;
    
                    if (!sOldVal.Equals(sNewVal))
                    {
                        bAddedKeys.Add(sTmpKeyVal);
                        writer.Write(sTmpKeyVal);
                        // Appends a line such as C,      *COPY.
                        writer.WriteLine(",      " + sOldVal);
                    }
                }
            }
            writer.Close();     // Flush and Close the FileStream.

            return bAddedKeys;
        }

        /// <summary>
        /// Returns an empty collection when the file cannot be opened. Keys in a default
        /// NameValueCollection compare case-insensitively, so c and C share one entry.
        /// </summary>
        private NameValueCollection PopulateNameValueCollection(string Filename)
        {
            NameValueCollection retA = new NameValueCollection();
            StreamReader r;

            try
            {
                r = new StreamReader(Filename, Encoding.Default);
            }
            catch
            {
                return retA;
            }

            string rString, tmpName = "", tmpVal = "";
            char[] delimiterChar = { ',' };
            int iCount;
                int bCount = 0;
            while (null != (rString = r.ReadLine()))
            {
                rString = rString.Trim();
                // Comment lines beginning with a semicolon and lines of two characters or fewer
                // are skipped.
                if (!rString.StartsWith(";"))
                {
                    if (rString.Length > 2)
                    {
                            bCount = 0;
                        iCount = 0;
                        // The first non-empty field is the alias and the second must start with an
                        // asterisk. Example: CP, *COPY is kept; CP, COPY (no asterisk) and CP,
                        // *COPY, X (a third field) are both rejected.
                        foreach (string s in rString.Split(delimiterChar))
                        {
                            if (s == null)
                                break;

                            string tS = s.Trim();
                            if (tS != null && tS.Length > 0 && !tS.Equals(","))
                            {
                                bCount = bCount + 1;
                                if (bCount == 1)
                                {
                                    tmpName = tS; 
                                    continue;
                                }
                                if (bCount == 2 && tS.StartsWith("*"))
                                {
                                    tmpVal = tS;
                                    iCount = 1;
                                    continue;
                                }                                    
                                break;                              
                            }                                
                        }
                        if ((bCount == 2) && (iCount == 1))
                        {
                            retA.Add(tmpName, tmpVal);
                        }
                    }
                }
            }
            r.Close();
            return retA;
        }

    }
}
