/*
 * Collects, recursively, the paths of files matching a search pattern whose last write time is
 * later than a given time. GetFileList creates the collection, and GetFiles fills it depth first:
 * it checks a directory's own files before it descends into each subdirectory.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace CustomMigrator
{
	/// <summary>
	/// Lists the files changed since a given date.
	/// </summary>
	public class EditedFileLister
	{
		protected EditedFileLister()
		{
		}

		public static StringCollection GetFileList(string sBasePath, string sSearchPattern, DateTime dtSince)
		{
			StringCollection collFileNames = new StringCollection();
			GetFiles(sBasePath, sSearchPattern, dtSince, collFileNames);
			return collFileNames;
		}

		private static void GetFiles(string sPath, string sSearchPattern, DateTime dtSince, StringCollection collFileNames)
		{
			string[] collFiles = System.IO.Directory.GetFiles(sPath, sSearchPattern);
			for(int i = 0; i < collFiles.GetLength(0); i++) 
			{
				// Only strictly later times pass, so a file written exactly at dtSince is left
				// out.
				if (System.DateTime.Compare(File.GetLastWriteTime(collFiles[i]), dtSince) > 0)
				{
					collFileNames.Add(collFiles[i]);
				}
			}

			collFiles = System.IO.Directory.GetDirectories(sPath);
			for(int i = 0; i < collFiles.GetLength(0); i++) 
			{
				GetFiles(collFiles[i], sSearchPattern, dtSince, collFileNames);
			}
		}
	}
}
