/*
 * Reads registry data about installed product versions and their per-user settings. A registry
 * path is parsed into a ProductInfo by splitting it on backslashes. GetInstalledAppList uses this
 * parsing to find older versions that match the destination's product id, tag and language, and it
 * records each display name with its key path so that GetRootRegKey can return the path later. The
 * static helpers take such a root key and read folders, profiles and the migration flag, and they
 * search profile path lists for a file. Machine-wide data comes from HKLM and per-user data from
 * HKCU.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using Microsoft.Win32;
using System.Globalization;

namespace CustomMigrator
{
	public class ProductInfo
	{
		public string m_product;//register name ACAD, Support
		public string m_productName;//fancy name
		public string m_version;//register version as a string "R16.1" ect
		public double m_dVersion;//register version as double "16.1", for comparisons
		public string m_productId;//id ACAD or ADT
		/// <summary>
		/// Holds the single character just before the ':' in the last path segment.
		/// </summary>
		public string m_productTag;
		/// <summary>
		/// Holds the text after the ':' in the last path segment, compared as a plain string when
		/// matching installs.
		/// </summary>
		public string m_languageTag;
		public ProductInfo()
		{	
		}
	}

	/// <summary>
	/// The Class to do the Migration.<br></br>
	/// Finds the previously installed versions of the product and reads their locations and profile<br></br>
	/// settings from the registry.<br></br>
	/// </summary>
	public class Migrator
	{
		public static bool m_bErrors = false;
		/// <summary>
		/// Maps each display name (product name, plus language when known) to its full key path.
		/// GetInstalledAppList fills it and GetRootRegKey reads it. Keys ignore case, and a
		/// repeated name keeps the last path.
		/// </summary>
		private StringDictionary m_InstalledVersions;
		private ProductInfo m_destProdInfo;
 
		/// <summary>
		/// Returns null until GetInstalledAppList has run.
		/// </summary>
		public ProductInfo destProductInfo()
		{
			return m_destProdInfo;
		}

		/// <summary>
		/// Splits into at most five parts, so the last part keeps any further backslashes. For
		/// "Software\V\P\R16.1\ID-301:409" this gives product "P", version "R16.1", numeric version
		/// 16.1 (first character dropped, parsed with the invariant culture), id "ID", tag "1" and
		/// language "409". If the version does not parse, m_dVersion keeps its previous value. With
		/// exactly four parts, id, tag, name and language are left unset.
		/// </summary>
		public static void getProductInfoFromRegistryString(string productReg, ProductInfo prodInfo)
		{
			string[] split = productReg.Split(new Char[] {'\\'}, 5);
			prodInfo.m_product = split[2];
			prodInfo.m_version = split[3];
			try
			{
				prodInfo.m_dVersion = Convert.ToDouble(split[3].Remove(0, 1), CultureInfo.InvariantCulture) ;
			}
			catch(Exception)
			{
			}

			if (split.GetLength(0) == 5)
			{
				prodInfo.m_productId = split[4].Substring(0, split[4].IndexOf('-')).ToUpper();
				prodInfo.m_productTag = split[4].Substring(split[4].IndexOf(':') - 1, 1 );
				prodInfo.m_productName = Migrator.GetProductName(productReg);
				prodInfo.m_languageTag = split[4].Substring(split[4].IndexOf(':') + 1);
			}
		}

		/// <summary>
		/// This function returns all installed apps. We cannot solely rely on install app list on in this case as the
		/// install app list will list the folder in Profiles Node first.
		/// </summary>
		/// <param Name="DestRootKeyName">The registry RootKey of the product being installed </param>
		/// <returns></returns>
		public StringCollection GetInstalledAppList(string DestRootKeyName)
		{
			// The destination is parsed first because its id, tag, language and numeric version
			// drive all the filtering below.
			m_destProdInfo = new ProductInfo();
			Migrator.getProductInfoFromRegistryString(DestRootKeyName, m_destProdInfo);

			StringCollection ac = new StringCollection();
			m_InstalledVersions = new StringDictionary();
			string[] split = DestRootKeyName.Split(new Char[] {'\\'}, 5);//Split into 5 parts
			string installedApp = null;
			// Versions are listed under the first two path parts plus the product, for example
			// Software\V\P.
			string installedRegKey = string.Concat(split[0], "\\", split[1], "\\",
				m_destProdInfo.m_product);

			RegistryKey keyToCopyFrom = null, keyInLocalMachine;
			keyToCopyFrom = Registry.LocalMachine.OpenSubKey(installedRegKey);

			String[] sSubKeys = keyToCopyFrom.GetSubKeyNames();
			String[] allUserSubkeys;

			string sKey ="";
			int iDashPos = 0;
			int iColPos = 0;

			string sID, sPTAG;

			sID = "";
			sPTAG = "";
			foreach(string str in sSubKeys)
			{
				ProductInfo pi = new ProductInfo();
				Migrator.getProductInfoFromRegistryString(installedRegKey + "\\" + str, pi);

				bool isAotocad = m_destProdInfo.m_productId.Equals("ACAD");
				bool isLt = m_destProdInfo.m_productId.Equals("ACLT");
				// Since && binds tighter than ||, a version qualifies when it is older than the
				// destination and either the destination has the first id and the version is above
				// 14.0, or it has the second id and the version is above 5.0. For example, with a
				// 16.1 destination and the first id, R15.0 qualifies, while R14.0 and R16.1 do
				// not.
				if (pi.m_dVersion < m_destProdInfo.m_dVersion  && 
					(isAotocad && pi.m_dVersion > 14.0 || isLt && pi.m_dVersion > 5.0))
				{
					// The same key existing under HKCU shows that the version has per-user
					// settings; only then are its machine-wide subkeys examined.
					keyInLocalMachine = Registry.CurrentUser;
					keyInLocalMachine = keyInLocalMachine.OpenSubKey(split[0] + "\\" + split[1]
						+ "\\" + m_destProdInfo.m_product + "\\" + str);

					if (keyInLocalMachine != null) // Then this product is installed
					{
						keyInLocalMachine.Close();

						keyInLocalMachine = Registry.LocalMachine;
						keyInLocalMachine = keyInLocalMachine.OpenSubKey(split[0] + "\\" + split[1]
							+ "\\" + m_destProdInfo.m_product + "\\" + str);
						allUserSubkeys = keyInLocalMachine.GetSubKeyNames();

						foreach(string innerStr in allUserSubkeys)
						{
							iDashPos = innerStr.IndexOf('-');
							iColPos = innerStr.IndexOf(':');
							// Skips names that have no '-', or whose ':' is missing (IndexOf gives
							// -1) or comes before the '-'.
							if (iDashPos < 0 || iColPos < iDashPos)
								continue;

							// Reuses pi, so the full path refills the id, tag and language for
							// this subkey.
							Migrator.getProductInfoFromRegistryString(installedRegKey + "\\" + str + "\\" + innerStr, pi);
							sID = innerStr.Substring(0, iDashPos).ToUpper();
							bool matchesLanguage = false;

							sPTAG = pi.m_productTag;
							matchesLanguage = pi.m_languageTag.Equals(m_destProdInfo.m_languageTag);

							// All three must match the destination: id, tag and language.
							if (sID.Equals(m_destProdInfo.m_productId) && sPTAG.Equals(m_destProdInfo.m_productTag))
							{
								if (matchesLanguage)//check language
								{
									sKey = split[0] + "\\" + split[1] + "\\" + m_destProdInfo.m_product + "\\" + str + "\\" + innerStr;
									RegistryKey rk = Registry.LocalMachine.OpenSubKey(sKey);
									if (rk != null)
									{
										// The display name is ProductName plus " - " and Language,
										// or LangAbbrev when Language is absent. Entries with a
										// blank ProductName are skipped.
										installedApp = GetSafeRegString(rk, "ProductName");
										string language = GetSafeRegString(rk, "Language");
										if (language == null)
											language = GetSafeRegString(rk, "LangAbbrev");
										rk.Close();

										if (installedApp != null && installedApp.Trim().Length > 0)
										{
											if (language != null)
											{
												installedApp = installedApp + " - " + language;
											}
											ac.Add(installedApp);
											// The same display name can be added to ac more than
											// once, but the dictionary keeps only the last key
											// path.
											m_InstalledVersions[installedApp] = sKey;
										}
									}
								}
							}
						}

						keyInLocalMachine.Close();
					}
				}
			}

			keyToCopyFrom.Close();

			return ac;
		}

		/// <summary>
		/// Returns null when the key is null or the value is missing; otherwise returns the value's
		/// ToString().
		/// </summary>
		public static string GetSafeRegString(RegistryKey regKey, string sRegVal)
		{
			object regVal = null;
			string retStr = null;

			if (regKey == null)
				return retStr;

			regVal = regKey.GetValue(sRegVal);
			if (regVal != null)
				retStr = regVal.ToString();

			return retStr;
		}

		/// <summary>
		/// Returns null for a name the last GetInstalledAppList call did not record.
		/// </summary>
		public string GetRootRegKey(string ADAppName)
		{
			return m_InstalledVersions[ADAppName];
		}

		/// <summary>
		/// Returns an empty string instead of null when the key or the value is missing.
		/// </summary>
		public static string GetProductName(string RootRegKey)
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey(RootRegKey);
			string appName = null;
			if (rk != null)
			{
				appName = GetSafeRegString(rk, "ProductName");
				rk.Close();
			}
			if (appName == null) appName = "";
			return appName;
		}

		/// <summary>
		/// This function returns the default Profile for a given application (RootRegKey)
		/// </summary>
		/// <param Name="RootRegKey">The Root registry key of the application</param>
		/// <returns>The current profile name</returns>
		public static string GetDefaultProfile(string RootRegKey)
		{
			// The unnamed default value of Profiles under HKCU holds the current profile name.
			RegistryKey regKeyProfiles = Registry.CurrentUser.OpenSubKey(RootRegKey + @"\Profiles");
			string defaultProfile = regKeyProfiles.GetValue("").ToString();
			regKeyProfiles.Close();
			return defaultProfile;
		}

		/// <summary>
		/// Tries a product-specific location value first, then Location. Returns null when both are
		/// missing; otherwise returns the path with a trailing backslash.
		/// </summary>
		public static string GetAppInstallDir(string RootRegKey)
		{
			RegistryKey regKeyLocation = Registry.LocalMachine.OpenSubKey(RootRegKey);
			object vLocation = regKeyLocation.GetValue("ACADLocation");
			if (vLocation == null) // Not found, then try Location
				vLocation = regKeyLocation.GetValue("Location");
			regKeyLocation.Close();
			if (vLocation == null)
				return null;
			string Location = vLocation.ToString();
			if (!Location.EndsWith(@"\"))
				Location += @"\";

			return Location;
		}

		/// <summary>
		/// Falls back to the machine install directory when the user key has no RoamableRootFolder.
		/// </summary>
		public static string GetRoamableRootFolder(string RootRegKey)
		{
			RegistryKey regKeyLocation = Registry.CurrentUser.OpenSubKey(RootRegKey);
			object vLocation = regKeyLocation.GetValue("RoamableRootFolder");
			regKeyLocation.Close();
			
			if (vLocation == null)
				return GetAppInstallDir(RootRegKey);

			string Location = vLocation.ToString();
			if (!Location.EndsWith(@"\"))
				Location += @"\";

			return Location;
		}

		public static string GetAllUsersFolder(string RootRegKey)
		{
			string allUsersFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string roamingAppFolder = GetRoamableRootFolder(RootRegKey);

			// For example, with "C:\ProgramData" the index is 3 and the portion is "ProgramData".
			// A roaming folder of "D:\ProgramData\P\R16\" then becomes "C:\ProgramData\P\R16\",
			// keeping the local drive prefix. If the portion does not appear, the roaming folder
			// is returned unchanged.
			int index = allUsersFolder.LastIndexOf("\\" ) + 1;
			string portionToCompare = allUsersFolder.Substring(index);

			//does roaming folder contain this portion (back compat)
			if (roamingAppFolder.IndexOf(portionToCompare) < 0)
				return roamingAppFolder;

			allUsersFolder = allUsersFolder.Substring(0, index) + roamingAppFolder.Substring(roamingAppFolder.IndexOf(portionToCompare));
			return allUsersFolder;
		}

		/// <summary>
		/// Uses the same fallback and trailing backslash as GetRoamableRootFolder, but reads
		/// LocalRootFolder.
		/// </summary>
		public static string GetLocalRootFolder(string RootRegKey)
		{
			RegistryKey regKeyLocation = Registry.CurrentUser.OpenSubKey(RootRegKey);
			object vLocation = regKeyLocation.GetValue("LocalRootFolder");
			regKeyLocation.Close();
			
			if (vLocation == null)
				return GetAppInstallDir(RootRegKey);

			string Location = vLocation.ToString();
			if (!Location.EndsWith(@"\"))
				Location += @"\";

			return Location;
		}

		/// <summary>
		/// A missing AutoMigrate, or a value of 1 or 2, means not migrated yet; any other integer
		/// counts as migrated. The value is unboxed as an int.
		/// </summary>
		public static bool HasMigrated(string RootRegKey)
		{
			RegistryKey regKeyLocation = Registry.CurrentUser.OpenSubKey(RootRegKey);
			object vLocation = regKeyLocation.GetValue("AutoMigrate");
			regKeyLocation.Close();
			
			if (vLocation == null)
				return false;
			else
			{
				int vAutoMig = (int)vLocation;
				if (vAutoMig == 1 || vAutoMig == 2)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Opens the HKCU key writable and stores iValue as AutoMigrate. Passing 1 or 2 makes
		/// HasMigrated report false.
		/// </summary>
		public static void SetHasMigrated(string RootRegKey, int iValue)
		{
			RegistryKey regKeyLocation = Registry.CurrentUser.OpenSubKey(RootRegKey, true);
			regKeyLocation.SetValue("AutoMigrate", iValue);
			regKeyLocation.Close();
		}

		public static string[] GetProfiles(string RootRegKey)
		{
			RegistryKey regKeyLocation = Registry.CurrentUser.OpenSubKey(RootRegKey + @"\Profiles");
			string[] vLocation = regKeyLocation.GetSubKeyNames();
			regKeyLocation.Close();

			return vLocation;
		}

		/// <summary>
		/// Reads the current profile's ProfileNodeValue under ProfileSubNodeName as a ';'-separated
		/// directory list. Returns the first directory that contains FileName, or null if the node,
		/// the value or the file is not found.
		/// </summary>
		public static string FindFirstFile(string FileName, string RootRegKey, string ProfileSubNodeName,
			string ProfileNodeValue)
		{
			string sCurrProfile = GetDefaultProfile(RootRegKey);
			
			RegistryKey regProp = Registry.CurrentUser;
			regProp = regProp.OpenSubKey(RootRegKey + @"\Profiles\" + sCurrProfile + @"\" + ProfileSubNodeName);
			if (regProp == null)
				return null;

			object numLoc = regProp.GetValue(ProfileNodeValue);
			regProp.Close();
			
			if (numLoc == null)
				return null;

			string Paths = numLoc.ToString();
			// Splits into at most 100 parts; past that, the last part holds the rest of the list
			// unsplit.
			string[] vNumLocs = Paths.Split(new char[] {';'}, 100);

			string str=null;
			foreach(string sPath in vNumLocs)
			{
				if (File.Exists(sPath + @"\" + FileName))
				{
					str = sPath;
					break;
				}
			}
			return str;
		}

		/// <summary>
		/// Looks in the General node under one of two value names chosen by isACAD. If nothing is
		/// found, returns the roamable root folder plus Support without checking that the file is
		/// there.
		/// </summary>
		public static string FindFirstSupportFile(bool isACAD, string FileName, string RootRegKey)
		{
			string ProfileNodeValue="ACAD";
			if (!isACAD) ProfileNodeValue="Support";
			string vLocation = FindFirstFile(FileName, RootRegKey, "General", ProfileNodeValue);
			if (vLocation != null)
				return vLocation;
			
			return GetRoamableRootFolder(RootRegKey) + "Support";
		}
		
	}

}
