/*
 * Migrates one product's registry profile settings to another product. Migrate reads a Migration
 * XML file and fills the source and destination environment-variable sets with each product's
 * folders. It then backs up the destination's unnamed profile and walks the profile registry trees
 * with RegWalker, passing this object as the caller. RegValidator casts that caller back to read
 * the destination profile's translation rules and the product info. TranslateFilePath,
 * GetDefaultEntry and the Expand/Encode helpers depend on the product info and variables that
 * Migrate sets up, so they only work during or after a Migrate call. Progress goes both to the
 * caller's Log delegate and to the shared Migrator.logger.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using Autodesk.AutoCAD.Custom;
using Microsoft.Win32;
using System.Reflection;
using System.Globalization;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text;
namespace Autodesk.AutoCAD.CustomMigrator
{
	public class ProfileMigrator 
	{
		/// <summary>
		/// File format codes; kNative carries the same value as k2007_dwg, so the two members
		/// compare equal.
		/// </summary>
		internal enum FileFormat 
		{ 
				kUnknown				= -1, 
				kR12_dxf				=  1, 
				kR13_dwg				=  4, 
				kR13_dxf				=  5, 
				kR14_dwg				=  8, 
				kR14_dxf				=  9, 
				k2000_dwg				= 12, 
				k2000_dxf				= 13, 
				k2000_Template          = 14,
				k2000_Standard          = 15,
				k2000_xml				= 16, 
				k2004_dwg				= 24, 
				k2004_dxf				= 25, 
				k2004_Template          = 26,
				k2004_Standard          = 27,
				k2007_dwg				=36,
				k2007_dxf				=37,
                k2007_Template          = 38,
                k2007_Standard          = 39,
				kNative					=36
    }

		/// <summary>
		/// Shared by every instance; supplies the localized format strings for log lines and the
		/// unnamed-profile name used to build registry paths.
		/// </summary>
		internal static ValraTroResources LocalResources = new ValraTroResources();
		private ProductInfo m_destProdInfo;
		private ProductInfo m_srcProdInfo;
		private string m_MigrationFileName;
		/// <summary>
		/// Set to the caller's delegate at the start of Migrate and MigrateFromFile; every log line
		/// below goes through it as well as through Migrator.logger.
		/// </summary>
		internal Log UserLogger;
		public string ProfileName = "";

		public delegate void Log(string sLine);

		#region Profile editing members

		private MigrationAppProfile m_SrcProfile;
		public MigrationAppProfile SrcProfile
		{
			get { return m_SrcProfile; }
		}

		private MigrationAppProfile m_DestProfile;
		public MigrationAppProfile DestProfile
		{
			get { return m_DestProfile; }
		}

		#endregion

		#region ProductInfo accessors
		public ProductInfo DestProdInfo
		{
			get {return m_destProdInfo;}
		}

		public ProductInfo SrcProdInfo
		{
			get { return m_srcProdInfo; }
		}
		#endregion

		#region variables controlling migration
		public bool IncludeNetworkedFiles
		{
			get { return includeNetworkedFiles; }
			set { includeNetworkedFiles = value; }
		}
		private bool includeNetworkedFiles= true;

		public bool MigrateToFile;

		/// <summary>
		/// While false, TranslateFilePath returns its input unchanged; Migrate clears it only for
		/// the duration of the unnamed-profile backup and then sets it back.
		/// </summary>
		private bool m_bTranslateFilePath = true;
		#endregion

		#region Constructors
		public ProfileMigrator(string MigrationFileName)
		{
			m_MigrationFileName=MigrationFileName;
		}
		#endregion

		#region Migrate/Expand interface

		/// <summary>
		/// Expands with the source product's variables and returns null instead of throwing when
		/// that product has no variable set; m_srcProdInfo is only assigned by Migrate.
		/// </summary>
		public string SourceExpand(string sVal)
		{
			if (m_srcProdInfo.EnvVars != null)
			{
				return m_srcProdInfo.EnvVars.Expand(sVal);
			}

			return null;
		}

		public string SourceEncode(string sValue)
		{
			if (m_srcProdInfo.EnvVars != null)
			{
				return m_srcProdInfo.EnvVars.Encode(sValue);
			}

			return null;
		}


		/// <summary>
		/// Same contract as SourceExpand, but against the destination product's variables.
		/// </summary>
		public string TargetExpand(string sVal)
		{
			if (m_destProdInfo.EnvVars != null)
			{
				return m_destProdInfo.EnvVars.Expand(sVal);
			}

			return null;
		}

		public string TargetEncode(string sValue)
		{
			if (m_destProdInfo.EnvVars != null)
			{
				return m_destProdInfo.EnvVars.Encode(sValue);
			}

			return null;
		}


		/// <summary>
		/// Maps a source path onto the destination. Encoding with the source variables rewrites the
		/// path in terms of the source's folder variables, and expanding with the destination
		/// variables fills those names with the destination's folders. A null path stays null, and
		/// while translation is switched off the input comes back unchanged.
		/// </summary>
		public string TranslateFilePath(string srcPath)
		{
			if (!m_bTranslateFilePath)
			{
				return srcPath;
			}

			if (srcPath == null)
			{
				return null;
			}

			string encodedTempFilePath = m_srcProdInfo.EnvVars.Encode(srcPath);
			string expandedTempFilePath = m_destProdInfo.EnvVars.Expand(encodedTempFilePath);

			return expandedTempFilePath;
		}


		#endregion

		/// <summary>
		/// Runs one migration in a fixed order. It parses the migration file, logs the header,
		/// takes the first AppProfile as the destination profile and loads the source folder
		/// variables. Next it loads the destination variables, first from that profile and then
		/// from the destination registry. It then makes the backup and finally walks the registry.
		/// The only false return is a syntax error in the migration file; otherwise it returns true
		/// once the walks finish.
		/// </summary>
		public bool Migrate(ProductInfo srcInfo, ProductInfo destProd, string DestRootKey, Log userLogger)
		{
			UserLogger = userLogger;

			m_destProdInfo= destProd;
			m_srcProdInfo= srcInfo;
			string sLine;

			string DestProductName = m_destProdInfo.m_product;
			string DestVersion = m_destProdInfo.m_version;

            // The destination product name is read from the destination's local-machine key, not
            // from destProd; it labels log lines and names the backup profile key. A missing key
            // or value makes this throw.
            RegistryKey rKey = Registry.LocalMachine.OpenSubKey(DestRootKey);
            string sDestProductName = rKey.GetValue("ProductName").ToString();
            rKey.Close();

			XmlSerializer mgrSerializer = new XmlSerializer(typeof(Migration));
			StreamReader sr = new StreamReader(m_MigrationFileName);
			Migration mgr;
			
			// XmlSerializer reports malformed XML as InvalidOperationException; that case is
			// logged to both sinks and ends the migration with false, and the finally block still
			// closes the reader.
			try
			{
				mgr = (Migration)mgrSerializer.Deserialize(sr);
			} 
			catch (InvalidOperationException mge)
			{
				string msgString = string.Format(LocalResources.GetString("ERROR_XML_SYNTAX_ERROR"), 
					                             m_MigrationFileName, mge.Message);
				UserLogger(msgString);
                Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, msgString);
                return false;
			}
			finally
			{
				sr.Close();
			}

			sLine = LocalResources.GetString("LOG_HEADER0");
			int buildNumber = Assembly.GetEntryAssembly().GetName().Version.Build;
			string buildString = buildNumber.ToString();
			sLine = string.Format(sLine, 
				                    sDestProductName, 
							              m_srcProdInfo.m_productName, 
				                    DateTime.Now, 
                            buildString, 
							              m_MigrationFileName,
							              mgr.FileVersion);
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);

			// The source is checked first, so when both sides are of Machine type the import
			// wording is chosen.
			if (m_srcProdInfo.m_migrationType == ProductInfo.MigrationType.Machine)
			{
				sLine = LocalResources.GetString("LOG_HEADER1_IMPORT");
			} 
			else if (m_destProdInfo.m_migrationType == ProductInfo.MigrationType.Machine)
			{
				sLine = LocalResources.GetString("LOG_HEADER1_EXPORT");
			}
			else
			{
				sLine = LocalResources.GetString("LOG_HEADER1");
			}

			sLine = string.Format(sLine, DestProductName);
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);

			if (!m_destProdInfo.isLT)
			{
				sLine = LocalResources.GetString("LOG_HEADER2");
				sLine = string.Format(sLine, sDestProductName, LocalResources.GetString("UNNAMED_PROFILE"));
				UserLogger(sLine);
                Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
			}

			// Only the first AppProfile in the file is used: its TransRule list drives
			// RegValidator and its EnvVar entries seed the destination variables. The source
			// profile is a new empty one.
			m_DestProfile = mgr.AppProfile[0];
            m_SrcProfile = new MigrationAppProfile();
			string pathName;

			// Machine-type sources skip this block, so their variables stay as the caller supplied
			// them.
			if(m_srcProdInfo.m_migrationType != ProductInfo.MigrationType.Machine)
			{
				// The source is not "MACHINE".  The source is a specific release, profile
				// and language.  We want to use the environment variables that correspond
				// with that profile's settings.
				sLine=LocalResources.GetString("LOG_MIGRATE_FROM");
				UserLogger(sLine);
				Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
				
                // For R2008 and before the roaming profile folder value is the install dir.
                if (m_srcProdInfo.IsBeforeRedDeer())
                {
                    // Only RoamableRootFolder is registered for these releases; InstallDir,
                    // LocalRootFolder and AllUsersRootFolder are left out of the source variables.
                    pathName = Migrator.GetRoamableRootFolder(m_srcProdInfo.m_regRootKey);

                    sLine = string.Format(LocalResources.GetString("LOG_INSTALL_DIR"), 
									              m_srcProdInfo.m_productName, 
									              pathName);
                    UserLogger(sLine);
					Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
					m_srcProdInfo.EnvVars.Add("RoamableRootFolder", pathName, true);
                }
                else
                {
                    // Newer releases register four folders. A folder is logged only when its path
                    // differs from InstallDir under an exact, case-sensitive comparison, but each
                    // one is added to the variables either way.
                    string installDir = Migrator.GetAppInstallDir(m_srcProdInfo.m_regRootKey);

                    sLine = string.Format(LocalResources.GetString("LOG_INSTALL_DIR"),
                                          m_srcProdInfo.m_productName,
                                          installDir);
                    UserLogger(sLine);
                    Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
                    m_srcProdInfo.EnvVars.Add("InstallDir", installDir, true);

                    pathName = Migrator.GetLocalRootFolder(m_srcProdInfo.m_regRootKey);
                    if (!installDir.Equals(pathName))
                    {
                        sLine = string.Format(LocalResources.GetString("LOG_LOCALROOT_DIR"),
                                              m_srcProdInfo.m_productName,
                                              pathName);
                        UserLogger(sLine);
                        Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
                    }

                    m_srcProdInfo.EnvVars.Add("LocalRootFolder", pathName, true);

                    pathName = Migrator.GetRoamableRootFolder(m_srcProdInfo.m_regRootKey);

                    if (!installDir.Equals(pathName))
                    {
                        sLine = string.Format(LocalResources.GetString("LOG_ROAMABLEROOT_DIR"),
                                              m_srcProdInfo.m_productName,
                                              pathName);
                        UserLogger(sLine);
                        Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
                    }

                    m_srcProdInfo.EnvVars.Add("RoamableRootFolder", pathName, true);

                    pathName = Migrator.GetAllUsersFolder(m_srcProdInfo.m_regRootKey);

                    if (!installDir.Equals(pathName))
                    {
                        sLine = string.Format(LocalResources.GetString("LOG_ALLUSERSROOT_DIR"),
                                              m_srcProdInfo.m_productName,
                                              pathName);
                        UserLogger(sLine);
                        Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
                    }

                    m_srcProdInfo.EnvVars.Add("AllUsersRootFolder", pathName, true);
                }
			}
			// Variables defined by the profile are added before the four destination folder
			// variables below.
			if (m_DestProfile.EnvVar != null)
			{
				foreach (MigrationAppProfileEnvVar ev in m_DestProfile.EnvVar)
				{
					m_destProdInfo.EnvVars.Add(ev.Name, ev.Value, true);
				}
			}

			sLine = LocalResources.GetString("LOG_MIGRATE_TO");
			UserLogger(sLine);
			Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);

			// Unlike the source side, each destination folder is logged even when it equals the
			// install folder. GetAppInstallDir runs twice here, once for the log line and once for
			// the variable.
			sLine = string.Format(LocalResources.GetString("LOG_INSTALL_DIR"), 
										sDestProductName, 
										Migrator.GetAppInstallDir(DestRootKey));
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
			m_destProdInfo.EnvVars.Add("InstallDir", Migrator.GetAppInstallDir(DestRootKey), true);

			pathName = Migrator.GetLocalRootFolder(DestRootKey);
			sLine = string.Format(LocalResources.GetString("LOG_LOCALROOT_DIR"), 
										sDestProductName, 
										pathName);
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
			m_destProdInfo.EnvVars.Add("LocalRootFolder", pathName, true);

			sLine = string.Format(LocalResources.GetString("LOG_ROAMABLEROOT_DIR"), 
										sDestProductName, 
										Migrator.GetRoamableRootFolder(DestRootKey));
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
            m_destProdInfo.EnvVars.Add("RoamableRootFolder", Migrator.GetRoamableRootFolder(DestRootKey), true);

			pathName = Migrator.GetAllUsersFolder(DestRootKey);
			sLine = string.Format(LocalResources.GetString("LOG_ALLUSERSROOT_DIR"), 
				sDestProductName, 
                pathName);
			UserLogger(sLine);
            Migrator.logger.LogXMLElement(LogOperation.Message, LogCategory.GeneralInfo, sLine);
			m_destProdInfo.EnvVars.Add("AllUsersRootFolder", pathName, true);

			#region Backup Migration profile
			// The backup runs once the destination's variables are set, since the copy merges
			// the search paths with the default folders that they expand.
			RegWalker rw = new RegWalker(m_srcProdInfo, m_destProdInfo);
			// Builds the destination backup key name as "\Profiles\<<" + product name + " " +
			// localized unnamed-profile name + ">>", looked up under the current user with the WOW
			// part stripped from the root key.
			string BackupedProfileName = LocalResources.GetString("UNNAMED_PROFILE");
			string UnnamedProfileLocation = "\\Profiles\\<<" + sDestProductName + " " + BackupedProfileName + ">>";
            RegistryKey UnnamedProfileKey = Registry.CurrentUser.OpenSubKey(Migrator.StripWOWFromCURegKey(DestRootKey) + UnnamedProfileLocation);
			// The backup is made only when that key does not exist yet, so a second run keeps the
			// first backup; an existing key is just closed.
			if (UnnamedProfileKey == null) 
			{
				sLine = string.Format(LocalResources.GetString("STATUS_BACKUP"), 
											BackupedProfileName, 
											sDestProductName,
											BackupedProfileName);
				UserLogger(sLine);
                Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.GeneralInfo, sLine);
                // For a Machine-type destination the status line is logged but nothing is copied.
                if (m_destProdInfo.m_migrationType != ProductInfo.MigrationType.Machine)
                {
                    m_bTranslateFilePath = false;
                    // Copies from the plain unnamed-profile key to the product-named one with
                    // RegBlindCopy, so rules and defaults are bypassed. Translation is off, so
                    // paths keep the form in which they were written.
                    rw.CreateBackup("\\Profiles\\<<" + BackupedProfileName + ">>", UnnamedProfileLocation, new RegWalker.ValidateRegEntry(RegBlindCopy), false, this);
                    m_bTranslateFilePath = true;
                }
			}
			else 
			{
				UnnamedProfileKey.Close();
			}
			#endregion
			//Whole Profiles
			rw.Walk("\\Profiles", new RegWalker.ValidateRegEntry(RegValidator), false, this); 
			rw.Walk("\\FixedProfile\\Editor Configuration", new RegWalker.ValidateRegEntry(RegValidator), true, this);
			rw.Walk("\\FixedProfile\\General", new RegWalker.ValidateRegEntry(RegValidator), true, this);
			return (true);
		}


		public bool MigrateFromFile(ProductInfo srcInfo, ProductInfo destProd, string DestRootKey, Log userLogger)
		{
			UserLogger = userLogger;
			
			return true;
		}

		#region RegWalker Validation function
		/// <summary>
		/// Backup callback: every value gets Copy and every other entry gets Migrate, with no rule
		/// or default checks.
		/// </summary>
		public static RegWalker.RegEntryAction RegBlindCopy(RegEntry oRegEntry, string DestRootKey, Object Caller)
		{
			if (oRegEntry.eType == RegEntry.Type.Value)
			{
				return RegWalker.RegEntryAction.Copy;
			}
			return RegWalker.RegEntryAction.Migrate;
		}

		/// <summary>
		/// Case-insensitive equality using a fixed culture instead of the current one. Two nulls
		/// are equal, one null is not, and strings of different length are unequal before any
		/// comparison. Because the lengths match at the comparison, the start offset s.Length -
		/// p.Length is 0 and the whole strings are compared; for example "Support" and "SUPPORT"
		/// give true.
		/// </summary>
		internal static bool EqualsIgnoreCase(string s, string p)
		{
			if (p == null && s == null)
			{
				return true;
			}

			if (p == null || s == null)
			{
				return false;
			}

			if (p.Length != s.Length)
			{
				return false;
			}

			CompareInfo compareInfo = CompareInfo.GetCompareInfo(0x409);
				
			return compareInfo.Compare(s, s.Length - p.Length, p, 0, CompareOptions.IgnoreCase) == 0;
		}

        /// <summary>
        /// Example: "C:\Acad\support" has root "C:\" and yields "Acad\support"; a relative path has
        /// an empty root and is returned as is.
        /// </summary>
        internal static String RemovePathRoot(string path)
        {
            string root = System.IO.Path.GetPathRoot(path);
            if (root != null && root.Length > 0)
            {
                return path.Substring(root.Length);
            }
            return path;
        }

		/// <summary>
		/// Returns the index of the first case-insensitive match, or -1 when there is none or the
		/// collection is empty.
		/// </summary>
		public static int StringCollectionContains(string searchString, StringCollection container)
		{
			for (int i=0; i<container.Count; i++)
			{
				if (EqualsIgnoreCase(searchString, container[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Seven General settings are treated as path lists; GetDefaultEntry builds defaults for
		/// most of them.
		/// </summary>
		internal static bool IsMultiPath (RegEntry Key)
		{
			return (Key.RegKeyMatch("General\\ACAD") ||
				    Key.RegKeyMatch("General\\Support") ||
				    Key.RegKeyMatch("General\\ColorBookLocation") ||
				    Key.RegKeyMatch("General\\ToolPalettePath") ||
				    Key.RegKeyMatch("General\\AuthorPalettePath") ||
				    Key.RegKeyMatch("General\\AVEMAPS") ||
				    Key.RegKeyMatch("General\\ACADDRV"));
		}

		// Returns the value of the setting in the just-migrated default profile,
		// or else the built-in default for the known path settings.
		internal object GetDefaultEntry(RegEntry Key, string DestRootKey)
		{
			// Stays null when the profile key or value is missing or any step throws; that null
			// sends the lookup to the built-in defaults below.
			object registryValue = null;

			// We'll scan the just-migrated registry first...
			try 
			{
				string UnnamedProfileName = LocalResources.GetString("UNNAMED_PROFILE");
				RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(DestRootKey);
                string sDestProductName = rootKey.GetValue("ProductName").ToString();
				rootKey.Close();
				string unnamedProfileKeyName = DestRootKey + @"\Profiles\<<" + sDestProductName + " " + UnnamedProfileName + ">>";
				// Takes the subkey after the last backslash followed by the value name, e.g.
				// General\ACAD.
				string valueKeyName = Key.NodeName.Substring(Key.NodeName.LastIndexOf("\\")+1) + @"\" + Key.currentValueName;

				// Check for variable in subkey
				int firstSpacePos = valueKeyName.IndexOf(@"\");
				// Trace: NodeName "...\Profiles\<<p>>\General" with value "ACAD" gives
				// "General\ACAD", which splits into the subkey "General" appended to the profile
				// key path and the value name "ACAD".
				if (firstSpacePos > 0)
				{
					unnamedProfileKeyName = unnamedProfileKeyName + @"\" + valueKeyName.Substring(0, firstSpacePos);
					valueKeyName = valueKeyName.Substring(firstSpacePos+1);
				}

                RegistryKey defValue = Registry.CurrentUser.OpenSubKey(Migrator.StripWOWFromCURegKey(unnamedProfileKeyName));
				if (defValue != null)
				{
					registryValue = defValue.GetValue(valueKeyName);
					defValue.Close();
				}
			}
			catch (Exception)
			{
				// no-op
			}

			// Check for the default value if not the just migrated...		
			if (registryValue == null)
			{
				// Built-in list for ACAD and Support: five folders, each ending in ';', plus
				// InstallDir's support\color only when it exists on disk, all expanded with the
				// destination variables. With RoamableRootFolder "R\" and InstallDir "I\" the
				// result begins "R\support;I\support;I\fonts;".
				if (Key.RegKeyMatch("General\\ACAD") || 
					Key.RegKeyMatch("General\\Support"))
				{
					string defPath;
					defPath =  "%RoamableRootFolder%support;";
					defPath += "%InstallDir%support;";
					defPath += "%InstallDir%fonts;";
					defPath += "%InstallDir%help;";
					defPath += "%InstallDir%express;";
					string colorPath = m_destProdInfo.EnvVars.Expand(@"%InstallDir%support\color");
					if (System.IO.Directory.Exists(colorPath))
					{
						defPath += colorPath + ";";
					}
					return m_destProdInfo.EnvVars.Expand(defPath);
				}
				else if (Key.RegKeyMatch("General\\AVEMAPS"))
				{
					return m_destProdInfo.EnvVars.Expand("%AllUsersRootFolder%textures");
				}
				else if (Key.RegKeyMatch("General\\ColorBookLocation"))
				{
					return m_destProdInfo.EnvVars.Expand(@"%InstallDir%support\color");
				}
				else if (Key.RegKeyMatch("General\\ToolPalettePath"))
				{
					// These two defaults are returned still in %Var% form, unlike the expanded
					// ones above.
					return @"%RoamableRootFolder%Support\ToolPalette";
				}
				else if (Key.RegKeyMatch("General\\AuthorPalettePath"))
				{
					return @"%RoamableRootFolder%Support\AuthorPalette";
				}
				else
				{
					// Any other setting, ACADDRV included, has no built-in default.
					return null;	
				}
			}	
			else
			{
				return registryValue;
			}
		}

		/// <summary>
		/// Decides what RegWalker does with one entry. TransRules are tried in file order, and the
		/// first rule whose SrcRegKey matches sets the action. With no match, string values are
		/// kept or skipped by comparing them with the destination default, other values are copied,
		/// and non-value entries are migrated.
		/// </summary>
		public static RegWalker.RegEntryAction RegValidator(RegEntry oRegEntry, string DestRootKey, Object Caller)
		{
			ProfileMigrator pfm = (ProfileMigrator)Caller;

			//
			// Check TransRules
			//

			foreach (MigrationAppProfileTransRule tr in pfm.m_DestProfile.TransRule)
			{
				// An entry without a node name leaves the rule loop at once and falls through to
				// the default handling below.
				if (oRegEntry.NodeName == null ||
					oRegEntry.NodeName.Length == 0)
				{
					// Delayed creation of node key until value is transferred.
					break;
				}
				
				if (oRegEntry.RegKeyMatch(tr.SrcRegKey)) 
				{
					switch (tr.Action)
					{
						case MigrationAppProfileTransRuleAction.Migrate:
							{
								return RegWalker.RegEntryAction.Migrate;
							}
						case MigrationAppProfileTransRuleAction.Copy:
							{
								return RegWalker.RegEntryAction.Copy;
							}
						case MigrationAppProfileTransRuleAction.Ignore:
							{
								return RegWalker.RegEntryAction.Ignore;
							}
						case MigrationAppProfileTransRuleAction.ZipMigrate:
							{
								// Support for migrating Zipped settings is ignored 
								// if not migrating to or from migrator files.
								if (pfm.m_srcProdInfo.m_migrationType == ProductInfo.MigrationType.Machine
									|| pfm.DestProdInfo.m_migrationType == ProductInfo.MigrationType.Machine)
								{
									return RegWalker.RegEntryAction.ZipMigrate;
								}
								else
								{
									return RegWalker.RegEntryAction.Ignore;
								}
							}
					}
				}
			}

			// If we're not sure what to do, and we have a default value (meaning
			// that the setting will be cloned already via the .adprod file), and
			// the src path is equal to the default, we'll just skip it altogether.
			// Otherwise we'll transfer it.
			// For values, we only transfer non-String values if they are in the
			// profile path that pertains to the release or profile 

			if (oRegEntry.eType == RegEntry.Type.Value)
			{
				// When encoding with the source variables leaves the text unchanged, the value is
				// compared with the destination default: equal means Ignore, anything else means
				// Copy. A value that encoding changes is ignored.
				if (oRegEntry.CurrentValType == RegEntry.ValType.String)
				{
					string CurVal = oRegEntry.StringVal;
					string newVal = pfm.m_srcProdInfo.EnvVars.Encode(CurVal);

					if (EqualsIgnoreCase(CurVal, newVal))
					{
						string DefVal = null;
					
						if (oRegEntry.NodeName != null &&
							oRegEntry.NodeName.Length > 0)
						{
							// This is a value under a broken up key (ex: General\ACAD)
							DefVal = (string) pfm.GetDefaultEntry(oRegEntry, DestRootKey);
						}

						if (DefVal != null && EqualsIgnoreCase(DefVal, CurVal))
						{
							return RegWalker.RegEntryAction.Ignore;
						}
						else 
						{
							return RegWalker.RegEntryAction.Copy;
						}
					}
					else 
					{
						return RegWalker.RegEntryAction.Ignore;
					}
				}
				else 
				{
					return RegWalker.RegEntryAction.Copy;
				}
			}

			return RegWalker.RegEntryAction.Migrate;
		}
		#endregion
    }
}
