using System;
using System.Collections.Specialized;
using System.IO;
using System.Collections;
using System.Diagnostics;//Debug
using System.Text;//StringBuilder

namespace CustomMigrator
{
	/// <summary>
	/// The Base class for all files which needs to be migrated. I.e., Lin and Pgp currently.
	/// </summary>
	public abstract class FileMigrator 
	{
		#region Functions Internal
		/// <summary>
		/// The Migrate method is the most important method which reads both old and new file and then compares them.
		/// It returns a collection of all values added to the new file.
		/// </summary>
		/// <param name="OldFileDir">The Directory of the Old File</param>
		/// <param name="NewFileDir">The Directory of the New File</param>
		/// <param name="FileName">The Filename that needs to be migrated</param>
		/// <returns>A string collection containing the values added to the new file </returns>
		public virtual StringCollection MigrateFile(string OldFileDir, string NewFileDir, string FileName)
		{
			ArrayList OldLTypes = new ArrayList();
			// The old file's header lines are kept in file order so appended entries keep that
			// order.
			Hashtable OldHashTable = PopulateHashTable(OldFileDir + @"\" + FileName, OldLTypes);
			Hashtable NewHashTable = PopulateHashTable(NewFileDir + @"\" + FileName, null);
			return CompareAndAppendNewValues(OldHashTable, NewHashTable, OldLTypes, NewFileDir + @"\" + FileName);
		}

		/// <summary>
		/// The PopulateHashTable method reads the file and creates a hashtable, that will helps in the comparison
		/// Still we cannot use the arraylist.
		/// </summary>
		/// <param name="sFileName">The File to read</param>
		/// <param name="OldLTypes">If not null, the arralist to fill with found LTypes</param>
		/// <returns>A HashTable of the Linetype as the key and the rest as the value</returns>
		protected Hashtable PopulateHashTable(string sFileName, ArrayList OldLTypes)
		{
			Hashtable ht = new Hashtable();

			if (OldLTypes != null)
				OldLTypes.Clear();

			StreamReader sr = null;
			try
			{
				sr = new StreamReader(sFileName, Encoding.Default);
			}
			catch
			{
				// A missing or unreadable file gives an empty table, so every old entry counts as
				// new.
				return ht; // return an empty hashtable
			}

			string sBuff="";
			string sOut="";
			string sAb="";
			string sc="";
			try
			{
				sBuff = sr.ReadLine();
			}
			catch (Exception e)
			{
				Debug.WriteLine("Error reading from file: " + e.Message);
			}

			while(sBuff != null)
			{
				// A header line starts with "*" after leading spaces and is longer than two
				// characters; the key is the text before its first comma.
				if (!(sBuff.StartsWith(";") || sBuff.Length <=2) && sBuff.TrimStart(' ').StartsWith("*")) // skip comments and short lines
				{//This is a typical Lintype
					// The line right after the header is always taken as the definition, even if
					// it is a comment.
					sOut = sr.ReadLine();

					sc+= sOut;
					sAb = sr.ReadLine();
					// Following lines are collected until a comment, a short line, the next header
					// or end of file.
					while(sAb != null && !((sAb.StartsWith(";") || sAb.Length <=2) ||(sAb.StartsWith("*"))))
					{
						sc = sc + "\n" + sAb;
						sAb = sr.ReadLine();
					}
					try
					{//may throw if this key already exists
						// Throws if the header has no comma or the key is already present; the
						// first definition of a key is kept.
						ht.Add(sBuff.Substring(0, sBuff.IndexOf(",")).Trim(), sc);
						if (OldLTypes != null)
							OldLTypes.Add(sBuff);
					}
					catch(Exception excep)
					{
						Debug.WriteLine("Error adding to Hashtable: " + sBuff + ":"+ sc 
							+ excep.Message); // Keep ignoring duplicates
						sBuff ="";
						// The line that ended the block becomes the next header to test, so it is
						// not skipped.
						sBuff = sAb;
						sc="";
						continue;
					}
					sBuff ="";
					sBuff = sAb;
					sc="";
					continue;
				}

				sBuff = sr.ReadLine();
			}

			// Cleanup
			sr.Close();
			return ht;
		}

		/// <summary>
		/// This method compares the two hashtables, If there are some differences it adds them to the new editfile
		/// </summary>
		/// <param name="OldHashTable">The HashTable from the old environment</param>
		/// <param name="NewHashTable">The HashTable from the new Environment</param>
		/// <param name="OldLTypes">An Array containing all the Keys to be compared</param>
		/// <param name="Newfilename">The new file name to add the read in values</param>
		/// <returns>The modified string Collection with the added values</returns>
		protected StringCollection CompareAndAppendNewValues(Hashtable OldHashTable, Hashtable NewHashTable, ArrayList OldLTypes, string Newfilename)
		{
			char[] s={' '};
			StringCollection sc = new StringCollection();

			// Opens for append, so migrated entries are added after the existing content of the
			// new file.
			StreamWriter sw = new StreamWriter(Newfilename, true, Encoding.Default);

			// For each of keys in the old hash table
			foreach(string sKey in OldLTypes)
			{
				if (NewHashTable.ContainsKey(sKey.Substring(0, sKey.IndexOf(",")).Trim()))//if it exists
				{
					//Check Values To Compare - giving some space as specified previously
					StringBuilder sbOld = new StringBuilder();
					StringBuilder sbNew = new StringBuilder();
					// Spaces are removed before comparing, so differences only in spacing do not
					// count as a change.
					foreach (string sElement in OldHashTable[sKey.Substring(0, sKey.IndexOf(",")).Trim()].ToString().Split(s))
						sbOld.Append(sElement);
					foreach (string sElement in NewHashTable[sKey.Substring(0, sKey.IndexOf(",")).Trim()].ToString().Split(s))
						sbNew.Append(sElement);

					if (!sbOld.ToString().Equals(sbNew.ToString()))
					{
						// dump changed values to the file - ie new values less old values
						sw.WriteLine(sKey);
						// The old definition is written even when the key is present in the new
						// file, so the file may end up with both.
						sw.WriteLine(OldHashTable[sKey.Substring(0, sKey.IndexOf(",")).Trim()]);
						sc.Add(sKey); // Return it in the string collection for reporting
					}
				}
				else // dump it in the file
				{
					sw.WriteLine(sKey);
					sw.WriteLine(OldHashTable[sKey.Substring(0, sKey.IndexOf(",")).Trim()]);
					sc.Add(sKey); // Return it in the string collection for reporting
				}

			}
			sw.Close();
			return sc;
		}

		/// <summary>
		/// This function copies the new files from the oldDir to the new Dir
		/// </summary>
		/// <param name="oldDir">The old Directory to read from</param>
		/// <param name="newDir">The new directory to create the files at</param>
		/// <param name="fileExtension">The File Extensions for the files to look at in form of .*, .xyz,... </param>
		/// <param name="bRecursive">Flag to specify recursive search or only in the specified dir</param>
		/// <returns>A string collection of file copied over</returns>
		public static StringCollection CopyFilesToNewDir(string oldDir, string newDir, string fileExtension, bool bRecursive)
		{
			// Create the new Dir
			DirectoryInfo oldDirInfo = new DirectoryInfo(oldDir);
			FileInfo[] DirFiles = oldDirInfo.GetFiles(fileExtension);
			StringCollection newFiles = new StringCollection();

			//Create New directory if it does not exist
			if(!Directory.Exists(newDir))
				Directory.CreateDirectory(newDir);

			// Copy the files
			foreach(FileInfo f in DirFiles)
			{
				// Existing files in the target are never overwritten.
				if (!File.Exists(newDir + @"\" + f.Name))
				{
					f.CopyTo(newDir + @"\" + f.Name);
					// Only file names are reported, so files from different subfolders can appear
					// as the same name.
					newFiles.Add(f.Name);
				}
			}

			// Iterate through sub directories - if specified
			if (bRecursive)
			{
				DirectoryInfo[] DirInfos = oldDirInfo.GetDirectories();
				foreach(DirectoryInfo dirInfo in DirInfos)
				{
					StringCollection sc = CopyFilesToNewDir(oldDir + @"\" + dirInfo.Name, newDir + @"\" + dirInfo.Name,
						fileExtension, true);
					foreach(string st in sc)
						newFiles.Add(st);
				}
			}

			return newFiles;
		}

		#endregion
	}
}
