using System;
using System.IO;
using System.Collections.Specialized;
using System.Collections;
using System.Diagnostics;//Debug
using System.Text;//StringBuilder

namespace CustomMigrator
{
	/// <summary>
	/// This class stands for migrating a typical Program Parameters File. It inherits the FileMigrator base class
	/// which offers most of the functions. Most of the technical stuff lies in the different functions that uses
	/// a StringCollection as an intermediate type to store the name value pairs.
	/// </summary>
	public class PGPFileMigrator : FileMigrator
	{
		/// <summary>
		/// Method Overriden from the FileMigrator Class - Different PGP Migration
		/// </summary>
		/// <param name="OldFileDir">The OLD file's Directory</param>
		/// <param name="NewFileDir">The new file's Directory</param>
		/// <param name="FileName">The PGP file name to migrate.</param>
		/// <returns>The StringCollection of those elements that the NEW File does not contain.</returns>
		public override StringCollection MigrateFile(string OldFileDir, string NewFileDir, string FileName)
		{
			// A missing file on either side is read as an empty collection.
			NameValueCollection NewNVC = PopulateNameValueCollection(NewFileDir + @"\" + FileName);
			NameValueCollection OldNVC = PopulateNameValueCollection(OldFileDir + @"\" + FileName);
			return CompareAndAppendNewValues(OldNVC, NewNVC, NewFileDir + @"\" + FileName);
		}

		/// <summary>
		/// Method Overloaded from the FileMigrator Class.
		/// </summary>
		/// <param name="oldList">The NameValueCollection used in case of Old List.</param>
		/// <param name="newList">The NameValueCollection used in case of New List.</param>
		/// <param name="newFileName">The NEW file's name. We can not use the Base class as it uses HashTable <br></br>
		/// and compares all entries.</param>
		/// <returns>The StringCollection of those elements that the NEW File does not contain.</returns>
		private StringCollection CompareAndAppendNewValues(NameValueCollection oldList, NameValueCollection newList,
			string newFileName)
		{
			char[] s={','};
			string sc="", sd="", se="";
			StringCollection scRetVal = new StringCollection();

			StreamWriter sw = new StreamWriter(newFileName, true, Encoding.Default);
			ICollection c = oldList.AllKeys;

			// Keys come from the old file only; entries that exist only in the new file are left
			// alone.
			foreach(string sKey in c)
			{
				// Add the defined extra spaces as in original file otherwise problems when loading up
				// in apps
				if (newList[sKey]==null || ((newList[sKey]!=null) && !oldList[sKey].Equals(newList[sKey])))
				{
					//Check Values To Compare
					sc = (@"" + oldList[sKey]);
					foreach (string sElement in sc.Split(s))
					{
						se = @"" + sElement;
					}
					sc = (@"" + se);
					sc = sc.TrimStart(s);

					//Check Values To Compare
					sd = (@"" + newList[sKey]);
					foreach (string sElement in sd.Split(s))
					{
						se = @"" + sElement;
					}
					sd = (@"" + se);
					sd = sd.TrimStart(s);

					if (!sc.Equals(sd))
					{
						scRetVal.Add(sKey);
						sw.Write(sKey);
						// The old value is written with a fixed six-space gap after the comma.
						sw.WriteLine(",      " + sc);//hack - max 4 tabs, so fixed at 6 spaces
					}
				}
			}
			sw.Close();

			return scRetVal;
		}

		/// <summary>
		/// Reads the name and command pairs of a PGP file.
		/// </summary>
		/// <param name="Filename">The PGP file name</param>
		/// <returns>The Nvc NameValue Collection for PGP file</returns>
		private NameValueCollection PopulateNameValueCollection(string Filename)
		{
			NameValueCollection Nvc = new NameValueCollection();
			StreamReader sr;

			try
			{
				sr = new StreamReader(Filename, Encoding.Default);
			}
			catch
			{
				return Nvc; // empty collection
			}

			string sBuff = null;
			char[] s={','};
			string sKey="", sValue="";
			int i=0, iVal=0;
			string sTag = null;
			while((sBuff = sr.ReadLine()) != null)
			{
				sBuff = sBuff.Trim();
				// Comment lines and lines of two characters or less are skipped.
				if (sBuff.StartsWith(";") || sBuff.Length <=2)
					continue;

				i = 0;
				iVal = 0;
				foreach(string sComponent in sBuff.Split(s))
				{
					if (sComponent == null)
						break;
					sTag = sComponent.Trim();
					if (sTag == null || sTag.Length ==0 || sTag.Equals(","))
						continue;

					// A line is kept only when it has exactly a name and a value starting with
					// "*"; any third part drops it.
					i++;
					if (i==1)
						sKey = sTag;
					else if (i == 2 && sTag.StartsWith("*"))
					{
						sValue = sTag;
						iVal =1;
					}
					else
						break;
				}
				
				if (i == 2 && iVal ==1)
					Nvc.Add(sKey, sValue);
			}
			sr.Close();
			return Nvc;
		}
	}

}
