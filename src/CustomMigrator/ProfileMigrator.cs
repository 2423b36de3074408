using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using IWshRuntimeLibrary;
using Microsoft.Win32;

namespace CustomMigrator
{
	public class ProfileMigrator
	{
		private enum FileFormat
		{
			kUnknown = -1,
			kR12_dxf = 1,
			kR13_dwg = 4,
			kR13_dxf = 5,
			kR14_dwg = 8,
			kR14_dxf = 9,
			k2000_dwg = 12,
			k2000_dxf = 13,
			k2000_Template = 14,
			k2000_Standard = 15,
			k2000_xml = 16,
			k2004_dwg = 24,
			k2004_dxf = 25,
			k2004_Template = 26,
			k2004_Standard = 27,

			/// <summary>
			/// kNative shares the value 24 with k2004_dwg, so both names compare equal and
			/// converting 24 back to the enum may print either name.
			/// </summary>
			kNative = 24
		}	

		public delegate void Log(string sLine, object Caller);
		private ProductInfo m_destProdInfo;

		private string m_MigrationFileName;
		private Log m_UserLogger;
		private object m_Caller;
		EnvVar m_SrcEnvVars = null;
		EnvVar m_DestEnvVars = null;
		MigrationAppProfile m_SrcProfile;
		MigrationAppProfile m_DestProfile;
		private ValraTroResources m_LocalResources = new ValraTroResources();
		private string m_ProfileName = "";

		public ProfileMigrator(string MigrationFileName)
		{
			m_MigrationFileName = MigrationFileName;
		}

		public ProductInfo destProdInfo()
		{
			return m_destProdInfo;
		}

		public bool Migrate(
			ProductInfo srcProd, 
			string SrcRootKey, 
			string DestRootKey, 
			Log UserLogger,
			object Caller)
		{
			m_UserLogger = UserLogger;
			m_Caller = Caller;
	
			m_destProdInfo = srcProd;
			string DestendToDestVers = m_destProdInfo.m_product;
			string DestendToDestRelease = m_destProdInfo.m_version;
			RegistryKey Key = Registry.LocalMachine.OpenSubKey(DestRootKey);
			string sDestProductName = Key.GetValue("ProductName").ToString();
			Key.Close();

			// Version forward (for cross version funtionality) keys
			string SrcProductVerKey = SrcRootKey;
			// The split keeps at most five parts, so the fourth segment of the source key (index
			// 3) becomes the release name handed to the profile walks; fewer than four
			// backslash-separated segments throws IndexOutOfRangeException.
			string[] sKeys = SrcProductVerKey.Split(new char[] { '\\' }, 5);
			string SrcVerProductName = sKeys[3];

			// Default product name in target centers around the source
			Key = Registry.LocalMachine.OpenSubKey(SrcRootKey);
			string sSrcProductName = Key.GetValue("ProductName").ToString();
			Key.Close();

			// Open the migration file
			XmlSerializer ser = new XmlSerializer(typeof(Migration));
			StreamReader sr = new StreamReader(m_MigrationFileName);
			Migration m;
			try 
			{
				m = (Migration)ser.Deserialize(sr);
			}
			catch (InvalidOperationException x) 
			{
				UserLogger(string.Format(m_LocalResources.GetString("ERROR_XML_SYNTAX_ERROR"), m_MigrationFileName, x.Message), Caller);
				return false;
			}
			finally
			{
				sr.Close();
			}

			// Write log header
			
			string sTempLogHeader = m_LocalResources.GetString("LOG_HEADER0");
			
			int nTest = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Build;
			
			string BuildInt = nTest.ToString();

			sTempLogHeader = string.Format(sTempLogHeader, sDestProductName, sSrcProductName, System.DateTime.Now, BuildInt, m_MigrationFileName, m.FileVersion);
			UserLogger(sTempLogHeader, Caller);

			// Log comparison of source and destination
			sTempLogHeader = m_LocalResources.GetString("LOG_HEADER1");
			sTempLogHeader = string.Format(sTempLogHeader, DestendToDestVers);
			UserLogger(sTempLogHeader, Caller);

			// Handle the special case that 
			// Destination product is:
			//		Land Desktop
			// 
			// In this case since Land requires the initial startup dialog be complete
			// before doing class discovers, the default profile for Land Desktop 
			// has no default settings in it, and that causes it to look like it has
			// no settings.
			// 
			// So we are going to want to backup the Default profile for use later when
			// that potential condition exists...
			if (!m_destProdInfo.m_productId.ToUpper().Equals("ACLT"))
			{
				sTempLogHeader = m_LocalResources.GetString("LOG_HEADER2");
				// This message indicates that we are backing up the 'Unnamed Profile'
				// under the presumption that this is the destination product's 
				// default profile...
				sTempLogHeader = string.Format(sTempLogHeader, sDestProductName, m_LocalResources.GetString("UNNAMED_PROFILE"));
				UserLogger(sTempLogHeader, Caller);
			}

			// Create a RegWalker object
			RegWalker oRegWalker = new RegWalker(SrcRootKey, DestRootKey);	

			// Save off the a copy of the destination's default profile
			// in case we need it later...
			// The process of migration can stomp settings in this profile and then rerun
			// the migration will light bright everywhere!
			string unnamed_profile = m_LocalResources.GetString("UNNAMED_PROFILE");
			string BackupProfileRoot = DestRootKey + "\\Profiles\\<<" + sDestProductName + " " + unnamed_profile + ">>";

			// The backup is made only once; when the backup profile already exists it is left as
			// it is, so running the migration again cannot overwrite it with settings the earlier
			// run already changed.
			RegistryKey BackupProfileRootRoot = Registry.CurrentUser.OpenSubKey(BackupProfileRoot);
			if(BackupProfileRootRoot == null)
			{
				// This log message describes the backup of the
				// Default (\unnamed\) profile to the current user's
				// profile list.
				UserLogger(string.Format(m_LocalResources.GetString("STATUS_BACKUP"), unnamed_profile, sDestProductName, unnamed_profile), Caller);
				// RegBlindCopy copies every value and recurses into every subkey, so the whole
				// unnamed profile is copied into the backup.
				oRegWalker.Walk(	RegWalker.RegTree.HKCU, DestendToDestRelease, 
					DestRootKey + "\\Profiles\\<<" + unnamed_profile + ">>", BackupProfileRoot, 
					new RegWalker.ValidateRegEntry(ProfileMigrator.RegBlindCopy), false, false, this);	
			}
			else
			{
				BackupProfileRootRoot.Close();
			}
		
			// Load profile migration instructions
			m_DestProfile = m.AppProfile[0];	
			// This source profile is newly created, so its variable list comes only from the
			// folder names added below and not from the script.
			m_SrcProfile = new MigrationAppProfile();
			m_SrcEnvVars = new EnvVar();
			if (m_SrcProfile.EnvVar != null)
			{
				foreach (MigrationAppProfileEnvVar EnvVar in m_SrcProfile.EnvVar)
					m_SrcEnvVars.Add(EnvVar.Name, EnvVar.Value, true);
			}
			UserLogger(m_LocalResources.GetString("LOG_MIGRATE_FROM"), Caller);
			string tmpStr = Migrator.GetAppInstallDir(SrcRootKey);
			UserLogger(string.Format(m_LocalResources.GetString("LOG_INSTALL_DIR"), sSrcProductName, tmpStr), Caller);
			// Adding the four folder names under the same names on both sides is what lets Encode
			// on the source and Expand on the destination map one installation's folders onto the
			// other's.
			m_SrcEnvVars.Add("InstallDir", tmpStr, true);
			string sLocalRootFolder = Migrator.GetLocalRootFolder(SrcRootKey);
			if (!tmpStr.Equals(sLocalRootFolder))
				UserLogger(string.Format(m_LocalResources.GetString("LOG_LOCALROOT_DIR"), sSrcProductName, sLocalRootFolder), Caller);
			m_SrcEnvVars.Add("LocalRootFolder", sLocalRootFolder, true);
			string sRoamableRootFolder = Migrator.GetRoamableRootFolder(SrcRootKey);
			if (!tmpStr.Equals(sRoamableRootFolder))
				UserLogger(string.Format(m_LocalResources.GetString("LOG_ROAMABLEROOT_DIR"), sSrcProductName, sRoamableRootFolder), Caller);
			m_SrcEnvVars.Add("RoamableRootFolder", sRoamableRootFolder, true);
			string sAllUsersFolder = Migrator.GetAllUsersFolder(SrcRootKey);
			if (!tmpStr.Equals(sAllUsersFolder))
				UserLogger(string.Format(m_LocalResources.GetString("LOG_ALLUSERSROOT_DIR"), sSrcProductName, sAllUsersFolder), Caller);
			m_SrcEnvVars.Add("AllUsersRootFolder", sAllUsersFolder, true);

			// Load destination profile
			m_DestEnvVars = new EnvVar();
			if (m_DestProfile.EnvVar != null)
			{
				foreach (MigrationAppProfileEnvVar EnvVar in m_DestProfile.EnvVar)
					m_DestEnvVars.Add(EnvVar.Name, EnvVar.Value, true);
			}
			UserLogger(m_LocalResources.GetString("LOG_MIGRATE_TO"), Caller);
			UserLogger(string.Format(m_LocalResources.GetString("LOG_INSTALL_DIR"), sDestProductName, Migrator.GetAppInstallDir(DestRootKey)), Caller);
			m_DestEnvVars.Add("InstallDir", Migrator.GetAppInstallDir(DestRootKey), true);
			UserLogger(string.Format(m_LocalResources.GetString("LOG_LOCALROOT_DIR"), sDestProductName, Migrator.GetLocalRootFolder(DestRootKey)), Caller);
			m_DestEnvVars.Add("LocalRootFolder", Migrator.GetLocalRootFolder(DestRootKey), true);
			UserLogger(string.Format(m_LocalResources.GetString("LOG_ROAMABLEROOT_DIR"), sDestProductName, Migrator.GetRoamableRootFolder(DestRootKey)), Caller);
			m_DestEnvVars.Add("RoamableRootFolder", Migrator.GetRoamableRootFolder(DestRootKey), true);
			sAllUsersFolder = Migrator.GetAllUsersFolder(DestRootKey);
			UserLogger(string.Format(m_LocalResources.GetString("LOG_ALLUSERSROOT_DIR"), sDestProductName, sAllUsersFolder), Caller);
			m_DestEnvVars.Add("AllUsersRootFolder", sAllUsersFolder, true);


			// Migrate the profile
			oRegWalker.Walk(
				RegWalker.RegTree.HKCU, SrcVerProductName, 
				SrcRootKey + "\\Profiles", DestRootKey + "\\Profiles", 
				new RegWalker.ValidateRegEntry(ProfileMigrator.RegValidator), false, true, this);	


			// Migrate fixed profile to avoid ordinal sequence problems 
			// if the original fixed profile is dependent on the profile migration
			oRegWalker.Walk(
				RegWalker.RegTree.HKCU, SrcVerProductName, 
				SrcRootKey + @"\FixedProfile\Editor Configuration", DestRootKey + @"\FixedProfile\Editor Configuration", 
				new RegWalker.ValidateRegEntry(ProfileMigrator.RegValidator), true, true, this);	
			oRegWalker.Walk(
				RegWalker.RegTree.HKCU, SrcVerProductName, 
				SrcRootKey + @"\FixedProfile\General", DestRootKey + @"\FixedProfile\General", 
				new RegWalker.ValidateRegEntry(ProfileMigrator.RegValidator), true, true, this);	
			return true;
		}

		public static RegWalker.RegEntryAction RegBlindCopy(
			RegEntry oRegEntry, 
			string SrcRootKey, 
			string DestRootKey, 
			object Caller)
		{
			// Only copy down values that are migrate sort of paths...
			if (oRegEntry.eType == RegEntry.Type.Value)
				return RegWalker.RegEntryAction.Copy;
			return RegWalker.RegEntryAction.Migrate;
		}
	
		private static bool EndsWithIgnoreCase(string s, string p)
		{
			if( (p == null) || (s == null))
				return false;
			if (p.Length > s.Length)
				return false;
			// The comparison uses the current UI culture, so the result of the case-insensitive
			// match can vary between machines.
			CompareInfo xCompareInfo = CompareInfo.GetCompareInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
			return xCompareInfo.Compare(s, s.Length - p.Length, p, 0, CompareOptions.IgnoreCase) == 0;
					
		}
		private static bool EqualsIgnoreCase(string s, string p)
		{
			if( (p == null) && (s == null))
				return true;
			if ((p == null) || (s == null))
				return false;
			if (p.Length != s.Length)
				return false;
			CompareInfo xCompareInfo = CompareInfo.GetCompareInfo(1033);
			// The lengths are already equal here, so the start offset is always zero and the whole
			// strings are compared under culture 1033 without case.
			return xCompareInfo.Compare(s, s.Length - p.Length, p, 0, CompareOptions.IgnoreCase) == 0;					
		}
		// Those entries that are initialized from a semi-colon delimited list
		private static bool IsMultiPath(string Key)
		{
			return ProfileMigrator.EndsWithIgnoreCase(Key, "General\\ACAD") ||
				ProfileMigrator.EndsWithIgnoreCase(Key, "General\\Support") ||
				ProfileMigrator.EndsWithIgnoreCase(Key, "General\\ColorBookLocation") ||
				ProfileMigrator.EndsWithIgnoreCase(Key, "General\\ToolPalettePath") ||
				ProfileMigrator.EndsWithIgnoreCase(Key, "General\\AVEMAPS" ) ||
				ProfileMigrator.EndsWithIgnoreCase(Key, "General\\ACADDRV" );
		}

		// Get the destination product's default setting for this 
		// registry entry.  This is necessary for a multi-path
		// check against the destination's default.
		private object GetDefaultEntry(string Key, string DestRootKey)
		{
			object Ret = null;
			string unnamed_profile = m_LocalResources.GetString("UNNAMED_PROFILE");

			RegistryKey Regkey = Registry.LocalMachine.OpenSubKey(DestRootKey);
			string sDestProductName = Regkey.GetValue("ProductName").ToString();
			Regkey.Close();

			string sProfileRoot = DestRootKey + "\\Profiles\\<<" + sDestProductName + " " + unnamed_profile + ">>";
			// The first segment of the entry key is the profile name and is dropped; the next
			// segment, if one exists, becomes a subkey of the default profile and the rest is read
			// as the value name.
			string sRoot = Key.Substring(Key.IndexOf("\\") + 1);
			int ndx = sRoot.IndexOf(@"\");
			if (ndx > 0)
			{
				sProfileRoot += "\\" + sRoot.Substring(0, ndx);
				sRoot = sRoot.Substring(ndx+1);
			}
			Regkey = Registry.CurrentUser.OpenSubKey(sProfileRoot);
			if (Regkey != null)
			{
				Ret = Regkey.GetValue(sRoot);
				Regkey.Close();
			}
			// Hard code some of the entries from experience
			if (Ret == null)
			{
				if (EndsWithIgnoreCase(Key, @"General\ACAD") ||
					EndsWithIgnoreCase(Key, @"General\Support"))
				{
					string s;
					s = "%RoamableRootFolder%support;";
					s += "%InstallDir%support;";
					s += "%InstallDir%fonts;";
					s += "%InstallDir%help;";
					s += "%InstallDir%express;";
					string color = m_DestEnvVars.Expand(@"%InstallDir%support\color");
					if (System.IO.Directory.Exists(color))
						s+= color + ";";
					return m_DestEnvVars.Expand(s);
				}
				if (EndsWithIgnoreCase(Key, @"General\AVEMAPS"))
				{
					return m_DestEnvVars.Expand(@"%LocalRootFolder%textures");
				}
				if (EndsWithIgnoreCase(Key, @"General\ColorBookLocation"))
				{
					return m_DestEnvVars.Expand(@"%InstallDir%support\color");
				}
				if (EndsWithIgnoreCase(Key, @"General\ToolPalettePath"))
				{
					return @"%RoamableRootFolder%Support\ToolPalette";
				}
				return null;
			}
			return Ret;
		}

		// Given a multi-path, find the path subset that is installation 
		// sourced and change all paths within that subset to point to the 
		// destination install directory, and if none of the paths are install
		// sourced then leave the setting unchanged
		public string HandleMultiPath(RegEntry oRegEntry, string DestRootKey)
		{
			string retVal = "";
			bool bIsDefault = false;
			string sVal = oRegEntry.sStringVal;
			// At most 100 parts are produced; anything after the 99th separator stays joined in
			// the last part.
			string[] paths = sVal.Split(new char[] { ';' }, 100);
			foreach (string path in paths)
			{
				string newPath = m_SrcEnvVars.Expand(path);
				// A path is kept only when expanding it gives the same text as encoding it,
				// ignoring case, and empty parts left by a trailing ';' are dropped, so bIsDefault
				// depends only on whether the first kept path equals the first entry.
				if (path.Length > 0 && EqualsIgnoreCase(newPath, m_SrcEnvVars.Encode(path)))
				{
					retVal+= path + ';';
					if (path.Equals(paths[0]))
						bIsDefault = true;
				}
			}

			// That's one way
			// Another way is to merge the source setting with 
			// the destination's setting, which means, for a given path
			// setting, add it to the destination's setting only if: 
			//		the path setting is non-default in source
			//		and does not match any of the path settings in the destination
			{
				string sDefault = (string)GetDefaultEntry(oRegEntry.sKey, DestRootKey);
				if (sDefault == null)
					sDefault = "";
				// When the first source path was kept, the kept source paths go first and the
				// destination default follows; for example kept "C:\a;" and default "D:\x;D:\y;"
				// give "C:\a;D:\x;D:\y".
				if (bIsDefault)
				{
					sDefault = sDefault.TrimEnd(';');
					return retVal + sDefault;
				}
				else
				{
					// Otherwise the default comes first and the kept paths are appended, with a
					// single ';' between them only when both are there; for example default
					// "D:\x" and kept "C:\a;" give "D:\x;C:\a".
					if (sDefault.Length > 0 && !sDefault.EndsWith(";")  && retVal.Length > 0)
						sDefault += ";";
					retVal = retVal.TrimEnd(';');
					return sDefault + retVal;
				}
			}
		}
		
		//--------------------------------------------------------------
		// This function handles the XML-drul migration scripts. 
		//--------------------------------------------------------------


		public static RegWalker.RegEntryAction RegValidator(
			RegEntry oRegEntry, 
			string SrcRootKey, 
			string DestRootKey, 
			object Caller)
		{
			ProfileMigrator oProfileMigrator = (ProfileMigrator)Caller;
		
			// Do a logging string header for the profile header...
			string sProfileName = null;
			// A header is logged only when the profile name taken from the key changes, so each
			// profile is announced once while its entries are walked in order.
			int profNdx = oRegEntry.sKey.IndexOf('\\');
			if (profNdx > 0)
			{
				sProfileName = oRegEntry.sKey.Substring(0, profNdx);
			}
			if (sProfileName != null && !oProfileMigrator.m_ProfileName.Equals(sProfileName))
			{
				oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("LOG_PROFILE_HEADER"), sProfileName), oProfileMigrator.m_Caller);
				oProfileMigrator.m_ProfileName = sProfileName;
			}

			// DefaultFormatForSave special case
			if (EndsWithIgnoreCase(oRegEntry.sKey, @"General\DefaultFormatForSave")) 
			{
				ProductInfo pThisProductsInfo = new ProductInfo();
				Migrator.getProductInfoFromRegistryString(SrcRootKey, pThisProductsInfo);
				bool bIsAcad = pThisProductsInfo.m_productId.Equals("ACAD");
				bool bIsAclt = pThisProductsInfo.m_productId.Equals("ACLT");
				if(bIsAcad || bIsAclt)
				{
					string sTDefFormatLOG = oProfileMigrator.m_LocalResources.GetString("SAVE_FILE_FORMAT");
					sTDefFormatLOG = string.Format(sTDefFormatLOG, oProfileMigrator.destProdInfo().m_product);

					// The order of these checks matters: a 2000 DWG value is first raised to 2004
					// for releases other than ACAD 16 or ACLT 9, and R13/R14 values are then
					// raised only to 2000, so each entry moves up at most one step here.
					if (oRegEntry.nDWordVal == Convert.ToInt32(FileFormat.k2000_dwg))
					{
						if ((pThisProductsInfo.m_dVersion != 16 && bIsAcad == true) || 
							(pThisProductsInfo.m_dVersion != 9 && bIsAclt == true))
						{
							oRegEntry.nDWordVal = Convert.ToInt32(FileFormat.k2004_dwg);
							oProfileMigrator.m_UserLogger(sTDefFormatLOG, oProfileMigrator.m_Caller);
						}
					}

					if (oRegEntry.nDWordVal == Convert.ToInt32(FileFormat.kR13_dwg) || oRegEntry.nDWordVal == Convert.ToInt32(FileFormat.kR14_dwg))
					{
						oRegEntry.nDWordVal = Convert.ToInt32(FileFormat.k2000_dwg);
						oProfileMigrator.m_UserLogger(sTDefFormatLOG, oProfileMigrator.m_Caller);
					}

					if (oRegEntry.nDWordVal == Convert.ToInt32(FileFormat.kR13_dxf) || oRegEntry.nDWordVal == Convert.ToInt32(FileFormat.kR14_dxf))
					{
						oRegEntry.nDWordVal = Convert.ToInt32(FileFormat.k2000_dxf);
						oProfileMigrator.m_UserLogger(sTDefFormatLOG, oProfileMigrator.m_Caller);
					}

					// A DefaultFormatForSave entry from ACAD or ACLT is always copied, with or
					// without a format change, and never reaches the script rules; entries from
					// other products fall through to them.
					return RegWalker.RegEntryAction.Copy;
				}
			}

			// Go through the list of match rules from the loaded profile
			foreach (MigrationAppProfileTransRule TransRule in oProfileMigrator.m_DestProfile.TransRule)
			{	
				// Rules are tried in script order and the first rule whose key suffix and release
				// both match decides the action; later rules for the same entry are never reached.
				if (ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, TransRule.SrcRegKey))
				{	
					// Check to see if this entry was written by a specific 
					// (non-ALL) release
					if (ProfileMigrator.EqualsIgnoreCase(TransRule.SrcRelease, "ALL") || TransRule.SrcRelease.Length == 0 || ProfileMigrator.EqualsIgnoreCase(TransRule.SrcRelease, oRegEntry.sSrcRelease))
					{						
						// Take the rule for a match
						switch (TransRule.Action)
						{
							case MigrationAppProfileTransRuleAction.MIGRATE:
							{							
								// Expand and encode the path string
								RegWalker.RegEntryAction nAction = RegWalker.RegEntryAction.Migrate;
								if (oRegEntry.eValType == RegEntry.ValType.String)
								{
									string sRegStringVal = oRegEntry.sStringVal;
									string sExpStringVal = null;
									if (IsMultiPath(oRegEntry.sKey))
									{
										sExpStringVal = oProfileMigrator.HandleMultiPath(oRegEntry, DestRootKey);
										// An empty merged result means nothing was kept and no
										// default exists, so the entry is not written.
										if (sExpStringVal.Length == 0)
											nAction = RegWalker.RegEntryAction.Ignore;
									}
									else
									{
										sExpStringVal = oProfileMigrator.m_SrcEnvVars.Encode(sRegStringVal);
										sExpStringVal = oProfileMigrator.m_DestEnvVars.Expand(sExpStringVal);
										// Encoding with the source variables and expanding with
										// the destination variables gives back the same text only
										// when no source install folder appears in the value; a
										// value that does point into the source install is ignored
										// here, so the destination keeps its own setting.
										if (!ProfileMigrator.EqualsIgnoreCase(sExpStringVal, sRegStringVal))
										{
											// If it expands to nonsense, 
											// choose the default setting,
											// because the source was bad?
											nAction = RegWalker.RegEntryAction.Ignore;
										}	
										else
										{
											// If both src and default are the same, don't 
											// bother copy'n the key, just ignore
											// the rule...
											string sDefault = (string)oProfileMigrator.GetDefaultEntry(oRegEntry.sKey, DestRootKey);
											// A plain value equal to the destination default is
											// not written, so the destination default stays in
											// force.
											if (ProfileMigrator.EqualsIgnoreCase(sDefault, sRegStringVal))
											{
												nAction = RegWalker.RegEntryAction.Ignore;
											}	
											else
											{
												nAction = RegWalker.RegEntryAction.Copy;
											}
										}
									}

									// Special handling of keys... 
									// These keys are paths with dynamically generated names
									// under the keys.
									if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\PrinterDescDir"))	//this is for VISTA
									{
										try
										{
											string Pmp = Migrator.GetRoamableRootFolder(SrcRootKey) + @"Plotters\PMP Files"; 
											if(ProfileMigrator.EqualsIgnoreCase(Pmp, sRegStringVal))
											{
												// Plotter files are copied only when the setting
												// still points at the source's default PMP folder; a
												// setting the user moved elsewhere is left alone.
												StringCollection Files = FileMigrator.CopyFilesToNewDir(sRegStringVal, sExpStringVal, "*.pmp", false);
												if (Files.Count > 0)
												{
													string s = "";
													foreach (string fileName in Files)
														s += string.Format("\"{0}\" ", fileName);

													oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("PRINTER_SUMMARY"), Files.Count, sRegStringVal, sExpStringVal, s), oProfileMigrator.m_Caller);
												}
											}
										}
										catch (Exception e)
										{
											oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
											Migrator.m_bErrors = true;
										}
									}

									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\PrinterStyleSheetDir"))
									{
										try 
										{
											string Pst = Migrator.GetRoamableRootFolder(SrcRootKey) + @"Plot Styles"; 
											if(ProfileMigrator.EqualsIgnoreCase(Pst, sRegStringVal))
											{
												StringCollection Files = FileMigrator.CopyFilesToNewDir(sRegStringVal, sExpStringVal, "*.stb", false);
												StringCollection Filesctb = FileMigrator.CopyFilesToNewDir(sRegStringVal, sExpStringVal, "*.ctb", false);
												foreach (string fileName in Filesctb)
													Files.Add(fileName);

																					
												if (Files.Count > 0)
												{
													string s = "";
													foreach (string fileName in Files)
														s += string.Format("\"{0}\" ", fileName);

													oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("PLOTSTYLE_SUMMARY"), Files.Count, sRegStringVal, sExpStringVal, s), oProfileMigrator.m_Caller);
												}								
											}
											else
											{
												WshShell Shell = new WshShell();
												IWshShortcut lnk = (IWshShortcut)Shell.CreateShortcut(sRegStringVal + @"\" + oProfileMigrator.m_LocalResources.GetString("ADD_PLOT_STYLE_LNK") + ".lnk");
												// The shortcut is rewritten only when it already
												// exists with a target; if it has no target, it is
												// left unsaved.
												if(lnk.TargetPath.Length > 0)
												{
													lnk.TargetPath = Migrator.GetAppInstallDir(DestRootKey) + "StyShWiz.exe";
													lnk.WorkingDirectory = sRegStringVal;
													lnk.IconLocation = Migrator.GetAppInstallDir(DestRootKey) + "StyShWiz.exe, 0";
													lnk.Save();
												}
											}
										}
										catch (Exception e)
										{
											oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
											Migrator.m_bErrors = true;
										}
									}

									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\ToolPalettePath"))
									{
										try 
										{
											string sPaletteD5Os = Migrator.GetRoamableRootFolder(SrcRootKey) + @"support\ToolPalette"; 

											//handle multipath possibility
											string[] palettePaths = sRegStringVal.Split(new char[] { ';' }, 100);
											foreach (string path in palettePaths)
											{
												string sPaletteSource = oProfileMigrator.m_SrcEnvVars.Expand(path);
												if(ProfileMigrator.EqualsIgnoreCase(sPaletteD5Os, sPaletteSource))
												{
													string sPaletteAssy = Migrator.GetRoamableRootFolder(DestRootKey) + @"support\ToolPalette";

													StringCollection Files = FileMigrator.CopyFilesToNewDir(sPaletteSource, sPaletteAssy, "*.atc", false);

													if (Files.Count > 0)
													{
														string s = "";
														foreach (string fileName in Files)
															s += string.Format("\"{0}\" ", fileName);

														oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("TOOLPALLETT_SUMMARY"), Files.Count, sPaletteSource, sPaletteAssy, s), oProfileMigrator.m_Caller);
													}
													// Only the first path that matches the default
													// palette folder is copied.
													break;
												}
											}
										}
										catch (Exception e)
										{
											oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
											Migrator.m_bErrors = true;
										}
									}
									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\AVEMAPS"))
									{
										try 
										{
											string sTextureD5Os = Migrator.GetLocalRootFolder(SrcRootKey) + @"Textures"; 
											//handle multipath possibility, as VISTA include these in AVEMAPS
											string[] textureMaps = sRegStringVal.Split(new char[] { ';' }, 100);
											foreach (string map in textureMaps)
											{
												string sTextureSource = oProfileMigrator.m_SrcEnvVars.Expand(map);
												if(ProfileMigrator.EqualsIgnoreCase(sTextureD5Os, sTextureSource))
												{
													string sTextureAssy = Migrator.GetLocalRootFolder(DestRootKey) + @"Textures";
													//based upon VISTA, RT shouldn't move any texture file under \Textures, RT will just copy them down
													StringCollection Files = FileMigrator.CopyFilesToNewDir(sTextureSource, sTextureAssy, "*.*", false);
													if (Files.Count > 0)
													{
														string s = "";
														foreach (string fileName in Files)
															s += string.Format("\"{0}\" ", fileName);

														oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("TEXTUREMAP_SUMMARY"), Files.Count, sTextureSource, sTextureAssy, s), oProfileMigrator.m_Caller);
													}
												}
											}
										}
										catch (Exception e)
										{
											oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
											Migrator.m_bErrors = true;
										}
									}
									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\TemplatePath"))
									{
										try 
										{
											string sTemplateD5Os = Migrator.GetLocalRootFolder(SrcRootKey) + @"Template"; 
											if(ProfileMigrator.EqualsIgnoreCase(sTemplateD5Os, sRegStringVal))
											{
												//Since template i.e. dwt, dws now shown in NC, should copy them from D5Os to VISTA
												StringCollection Files = FileMigrator.CopyFilesToNewDir(sRegStringVal, sExpStringVal, "*.*", true);
												if (Files.Count > 0)
												{
													string s = "";
													foreach (string fileName in Files)
														s += string.Format("\"{0}\" ", fileName);
													
													oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("TEMPLATE_SUMMARY"), Files.Count, sRegStringVal, sExpStringVal, s), oProfileMigrator.m_Caller);
													
												}
											}
										}
										catch (Exception e)
										{
											oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
											Migrator.m_bErrors = true;
										}
									}
									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\PrinterConfigDir"))
									{
											string sPlotD5Os = Migrator.GetRoamableRootFolder(SrcRootKey) + @"plotters"; 
											try 
											{

												// When the plotter folder is not the source default,
												// the PC3 files are copied into a new subfolder of
												// that same folder, and the registry value is set to
												// that subfolder.
												if(!ProfileMigrator.EqualsIgnoreCase(sPlotD5Os, sRegStringVal))
												{
													// Create a folder for PC3 migrations and a special WSH that migrate the special PC3 folder (i.e. some PC3s may not shown).
													sExpStringVal = sRegStringVal + @"\" + oProfileMigrator.m_LocalResources.GetString("PC3_FILES_DIR");
													sExpStringVal = string.Format(sExpStringVal, oProfileMigrator.destProdInfo().m_productName);
													System.IO.Directory.CreateDirectory(sExpStringVal);
													
													WshShell Shell = new WshShell();
													IWshShortcut lnk = (IWshShortcut)Shell.CreateShortcut(sExpStringVal + @"\" + oProfileMigrator.m_LocalResources.GetString("ADD_PLOT_WIZARD_LNK") + ".lnk");
													lnk.TargetPath = Migrator.GetAppInstallDir(DestRootKey) + "AddPlWiz.exe";
													lnk.Description = "Autodesk Hardcopy Add-A-Plotter Wizard";
													lnk.WorkingDirectory = sExpStringVal;
													lnk.IconLocation = Migrator.GetAppInstallDir(DestRootKey) + "AddPlWiz.exe, 0";
													lnk.Save();
												}

												StringCollection Files = FileMigrator.CopyFilesToNewDir(sRegStringVal, sExpStringVal, "*.pc3", false);
												if (Files.Count > 0)
												{
													string s = "";
													foreach (string fileName in Files)
														s += string.Format("\"{0}\" ", fileName);

													oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("PRINTERCONFIG_SUMMARY"), Files.Count, sRegStringVal, sExpStringVal, s), oProfileMigrator.m_Caller);
												}
											}
											catch (Exception e)
											{
												oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_FILE_IO"), e.Message), oProfileMigrator.m_Caller);
												Migrator.m_bErrors = true;

												oProfileMigrator.m_UserLogger(string.Format(oProfileMigrator.m_LocalResources.GetString("ERROR_SETTING_TO_DEFAULT"), sPlotD5Os), oProfileMigrator.m_Caller);

												//bypass copying down rest *.pc3 files if something happened during the directory copy above, and set the value under this key to the value of D5os
												sExpStringVal = sPlotD5Os;
											}
									}

									// If no null returned...
									// log what the setting is going to be changed to...
									if(nAction != RegWalker.RegEntryAction.Ignore)
									{
										if (TransRule.LogString != null)
										{
											string log = null;
											try
											{
												// LogString must be a valid resource property
												log = oProfileMigrator.m_LocalResources.GetString(TransRule.LogString);
											}
											catch
											{
												// if LogString is not a valid resource property, 
												// then treat it like a normal string...
												log = TransRule.LogString;
											}	

											if(log != null)
											{
												oProfileMigrator.m_UserLogger(string.Format(log, sExpStringVal, (oProfileMigrator.m_DestProfile.VersionName)), 
													oProfileMigrator.m_Caller);
											}
										}
										// The rewritten string is stored only when the entry is
										// not ignored; with Ignore the walker does not write the
										// value at all.
										oRegEntry.sStringVal = sExpStringVal;
									}
								}
								else if (oRegEntry.eValType == RegEntry.ValType.DWord)
								{
									// For services pack users, avoid the 'last chance'
									// options dialog from popping up by setting 
									// the UseStartupDialog to 0 since they will have
									// already seen the dialog by now.  This applies only for 
									// SP users.
									if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General\NoStartUpDialog"))
									{
										// The NoStartUpDialog value itself is never copied;
										// instead UseStartUpDialog is set to 0 in the destination
										// key, and only if that key already exists.
										RegistryKey Root = Registry.CurrentUser;
										string destKey = DestRootKey + @"\Profiles\" + oRegEntry.sKey.Replace(@"NoStartUpDialog", "");
										RegistryKey t = Root.OpenSubKey(destKey, true);
										if (t != null)
										{
											t.SetValue("UseStartUpDialog", 0);
											t.Close();
										}
										nAction = RegWalker.RegEntryAction.Ignore;
									}
									// For services pack users, migrate over (if valid) settings 
									// regarding the useStartupDialog too.  The -SP uses these 
									// keys to determine if the New Ed should pop out.
									else if(ProfileMigrator.EndsWithIgnoreCase(oRegEntry.sKey, @"General Configuration\Use TODAY as Startup dialog"))
									{
										RegistryKey Root = Registry.CurrentUser;
										// This value is written by an OOTB product, Stash it away...
										// For customers that migrate down, we need to care that
										// AddPln64.dll evaluates this UseStartUpDialog dword...  (important dword)
										// ... So travel down from version 16.x SP to an 16.x OOTB or
										// any downlevel SP...  The entry on downlevel should be Unnamed Profile
										// so that the AddPln64.dll thinks that it is the first time up in the SP
										// product, hence the importance of the UseStartUpDialog dword...
										string destKey = DestRootKey + @"\Profiles\" + oRegEntry.sKey.Replace(@"\General Configuration\Use TODAY as Startup dialog", @"\General");
										RegistryKey t = Root.OpenSubKey(destKey, true);
										if (t != null)
										{		
											// UseStartUpDialog is set to 1 only when the
											// destination has no such value yet.
											if (t.GetValue("UseStartUpDialog") == null)
											{
												t.SetValue("UseStartUpDialog", 1);
											}
											t.Close();
										}
										nAction = RegWalker.RegEntryAction.Ignore;
									}
								}
								return nAction;
							}
							case MigrationAppProfileTransRuleAction.COPY:
								return RegWalker.RegEntryAction.Copy;
							case MigrationAppProfileTransRuleAction.IGNORE:
								return RegWalker.RegEntryAction.Ignore;
						}
					}
				}
			}


			// Well, there must be no instructions (in the loaded script) so just return
			// a simple copy/migrate statement
			if (oRegEntry.eType == RegEntry.Type.Value)	
			{
				if (oRegEntry.eValType == RegEntry.ValType.String)
				{
					// This value is a string... 
					string sRegStringVal = oRegEntry.sStringVal;
					string sEncodedString = oProfileMigrator.m_SrcEnvVars.Encode(sRegStringVal);
					// Without a matching rule, a string is copied only when no source install
					// folder appears in it, and even then it is skipped if it equals the
					// destination default.
					if (ProfileMigrator.EqualsIgnoreCase(sRegStringVal, sEncodedString))
					{
						// If both src and default are the same, don't 
						// bother copy'n the key.
						string sDefault = (string)oProfileMigrator.GetDefaultEntry(oRegEntry.sKey, DestRootKey);
						if(ProfileMigrator.EqualsIgnoreCase(sDefault, sRegStringVal))
						{
							return RegWalker.RegEntryAction.Ignore;
						}
						return RegWalker.RegEntryAction.Copy;
					}
					// This path doesn't conform to any of the installation directories...
					return RegWalker.RegEntryAction.Ignore;
				}				
				// This value is not a string...
				return RegWalker.RegEntryAction.Copy;
			}
			// Keys without a matching rule are recursed into, so their values are still checked
			// one by one.
			return RegWalker.RegEntryAction.Migrate;
		}


		private void WriteLine(string sLine)
		{
			m_UserLogger(sLine, m_Caller);
		}
	}
}
