/*
 * Copies a product's registry settings from a source product to a destination product by walking a
 * key tree recursively. Walk and CreateBackup build a source and a destination RegEntry for the
 * starting key. MigrateNode then visits each value and subkey, asks a caller-supplied
 * ValidateRegEntry delegate whether to skip it, writes what is kept, and may copy the files tied
 * to it. RegEntry is the shared abstract base: subclasses supply key access, while the base holds
 * the node path and the value last loaded by SetCurrentValue, which the delegate and the writer
 * then read.
 */
using System.Collections.Specialized;
using Microsoft.Win32;
using System.IO;
using System;
using System.Collections.Generic;
using System.Text;
namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// A class facilitating the walking of the registries of two different versions of
    /// a product with similar registry structures with the intent to move and transform
    /// each entry in the root node as required with the help of a delegate or callback routine.
    /// </summary>
    public class RegWalker
    {
        /// <summary>
        /// Only Ignore changes behaviour in this class; Migrate, Copy and ZipMigrate all lead
        /// MigrateNode to write the value or descend into the key.
        /// </summary>
        public enum RegEntryAction {
            Migrate,
            Copy,
            Ignore,
            ZipMigrate
		}
        /// <summary>
        /// MigrateNode calls it once per value, after the value has been loaded into the entry, and
        /// once per subkey. Each call receives the source product's root key and the migrator
        /// passed to Walk.
        /// </summary>
        public delegate RegEntryAction ValidateRegEntry(RegEntry oRegEntry, string DestRootKey, object Caller);
        /// <summary>
        /// Both descriptions are fixed at construction, and every key path built here starts with
        /// the m_regRootKey of one of them.
        /// </summary>
        ProductInfo _srcProd;
        ProductInfo _destProd;
        public RegWalker(ProductInfo srcProd, ProductInfo destProd)
        {
            _srcProd = srcProd;
            _destProd = destProd;
        }

        /// <summary>
        /// Copies the tree under node from the source product to the destination product. A Machine
        /// migration type makes the source come from the saved data file through
        /// GetRegEntryFromFile; any other type makes it come from the live registry. A node that the
        /// source does not hold is skipped and the destination left as it is. Always returns true.
        /// </summary>
        public bool Walk(string node, ValidateRegEntry regEntryValidator, bool bDeleteDestNode,
            ProfileMigrator Caller)
        {
            RegEntry srcRE; //regEntry for source machine

            //determine if oldRegRoot then local machine reg
            if (Caller.SrcProdInfo.m_migrationType == ProductInfo.MigrationType.Machine)
            {
                srcRE = _srcProd.GetRegEntryFromFile(_srcProd.m_regRootKey + node);
            }
            else
            {
                srcRE = new MigrateRegEntry(_srcProd.m_regRootKey + node, _srcProd);
            }
            // A root node that the source does not hold is skipped.
            if (srcRE == null || !srcRE.ValidateSource())
            {
                return true;
            }

            RegEntry destRE; // regEntry for destination machine
            //determine if oldRegRoot then local machine reg
            if (Caller.DestProdInfo.m_migrationType == ProductInfo.MigrationType.Machine)
            {
                destRE = new MachineRegEntry(_destProd.m_regRootKey + node, _destProd);
            }
            else
            {
                destRE = new MigrateRegEntry(_destProd.m_regRootKey + node, _destProd);
            }

            // A key ending in \profiles, in any case, is not deleted as a whole. The flag makes
            // MigrateNode treat each direct subkey as a profile, clearing and rewriting that
            // profile's destination key, so destination profiles absent from the source remain.
            if (srcRE.NodeName.ToLowerInvariant().EndsWith("\\profiles"))
            {
                srcRE.rootProfileNode = true; // this lets the child nodes know that they
                destRE.rootProfileNode = true; // are either profiles or members of profiles
                destRE.CreateDestinationEntry();
               
            }
            else // We need to remove the previous entry before re-creating it.
            {
                // Any other root is deleted and then recreated, so destination values that the
                // source lacks are dropped.
                destRE.DeleteDestinationEntry();
                destRE.CreateDestinationEntry();
            }
            // Walk passes true, so files are copied along with values.
            MigrateNode(srcRE, destRE, regEntryValidator, Caller, true);
            
            return true;
        }

        public bool CreateBackup(string node, string backupNode, ValidateRegEntry regEntryValidator, bool bDeleteDestNode, ProfileMigrator Caller)
        {
            //see if there is a backup node already
            RegistryKey HKCU = Registry.CurrentUser;
            // Returns false without writing if the backup key already exists under
            // HKEY_CURRENT_USER, so an existing backup is not overwritten; it also returns false
            // when no current key exists to back up.
            RegistryKey existingKey = HKCU.OpenSubKey(Migrator.StripWOWFromCURegKey(_destProd.m_regRootKey) + backupNode);
            if (existingKey != null)
            {
                existingKey.Close();
                return false;
            }
            //see if there is a current main node to backup
            existingKey = HKCU.OpenSubKey(Migrator.StripWOWFromCURegKey(_destProd.m_regRootKey) + node);
            if (existingKey == null)
            {
                return false;
            }
            existingKey.Close();

            //load both nodes
            MigrateRegEntry srcRE = new MigrateRegEntry(_destProd.m_regRootKey + node, _destProd);

            MigrateRegEntry destRE = new MigrateRegEntry(_destProd.m_regRootKey + backupNode, _destProd);
            
            destRE.CreateDestinationEntry();
            // False skips file copying, so a backup holds only registry data.
            MigrateNode(srcRE, destRE, regEntryValidator, Caller, false);

            return true;
        }

        private void MigrateNode(RegEntry srcRegEntry, RegEntry destRegEntry, ValidateRegEntry regEntryValidator, 
            ProfileMigrator Caller, bool bMigrateFiles)
        {
            // Values are handled before subkeys, and subkeys are processed depth first through
            // recursion.
            StringCollection valNames = srcRegEntry.GetSrcValueNames();
            RegEntry srcSubRegEntry;
            RegEntry destSubRegEntry;
            RegEntryAction regEntryAction;
            foreach (string value in valNames)
            {

                // Loads the value into the source entry so that the delegate sees its name, type
                // and data; this also sets the entry's eType to Value.
                srcRegEntry.SetCurrentValue(value, srcRegEntry.GetSrcValue(value));
                regEntryAction = regEntryValidator(srcRegEntry, _srcProd.m_regRootKey, Caller);
				
                if (regEntryAction != RegEntryAction.Ignore)
                {
                    // The value is read from the source a second time and loaded into the
                    // destination entry, which then writes it.
                    destRegEntry.SetCurrentValue(value, srcRegEntry.GetSrcValue(value));
                    destRegEntry.WriteDestinationValue(Caller);
                    if (bMigrateFiles)
                    {
                        if (destRegEntry is MigrateRegEntry)
                        {
                           
                            // File handling depends on the destination type. A MigrateRegEntry
                            // destination takes the source's file list for the current profile and
                            // copies only when that list is not empty; other destinations call
                            // CopyFiles with nulls.
                            StringCollection migratedFiles = srcRegEntry.GetFiles(Caller.ProfileName);
                            if (migratedFiles.Count > 0)
                            {
                                // Caller may not know if this value has files, so pass in and check
                                RegValuePair sourceValue = null;
                                // Only a MachineRegEntry source has a stored RegValuePair to look
                                // up; for any other source, sourceValue stays null.
                                if (srcRegEntry is MachineRegEntry)
                                {
                                    MachineRegEntry mre = srcRegEntry as MachineRegEntry;
                                    sourceValue = mre.Values.FindWithName(value);
                                }
                                destRegEntry.CopyFiles(Caller, sourceValue, migratedFiles);
                            }
                        }
                        else
                        {
                            destRegEntry.CopyFiles(Caller, null, null);
                        }
                    }
                }
            }
            
            
            valNames = srcRegEntry.GetSrcSubKeyNames();
            foreach (string value in valNames)
            {
                 // Under a profiles root, each subkey name is a profile name, stored in
                 // Caller.ProfileName before recursing so that GetFiles and the log use it. The
                 // sub entries built below do not carry rootProfileNode, so only direct children
                 // of the profiles key are treated this way.
                 if (srcRegEntry.rootProfileNode)
                 {
                     Caller.ProfileName = value;
                     string strMessage = string.Format(ProfileMigrator.LocalResources.GetString("LOG_PROFILE_HEADER"), Caller.ProfileName);
                     Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.ProfileMigrated, strMessage); 
                 }
                regEntryAction = RegEntryAction.Migrate;
                if (srcRegEntry is MachineRegEntry)
                {
                    srcSubRegEntry = _srcProd.GetRegEntryFromFile(srcRegEntry.NodeName + "\\" + value);
                }
                else
                {
                    srcSubRegEntry = new MigrateRegEntry(srcRegEntry.NodeName + "\\" + value, _srcProd);
                }

                if (destRegEntry is MachineRegEntry)
                {
                    destSubRegEntry = new MachineRegEntry(destRegEntry.NodeName + "\\" + value, _destProd);
                }
                else
                {
                    destSubRegEntry = new MigrateRegEntry(destRegEntry.NodeName + "\\" + value, _destProd);
                }
                // A subkey with no source entry is skipped, and its destination key is neither
                // created nor cleared.
                if (srcSubRegEntry != null)
                {
                    regEntryAction = regEntryValidator(srcSubRegEntry, _srcProd.m_regRootKey, Caller);
					
                    if (regEntryAction != RegEntryAction.Ignore)
                    {
                        // we need to clear out previous registry stuff
                        if (srcRegEntry.rootProfileNode)
                        {
                            
                             // Only profile subkeys are cleared first; other subkeys are created
                             // under an ancestor that Walk cleared or that a backup has just
                             // created.
                             destSubRegEntry.DeleteDestinationEntry();
                        }
                        destSubRegEntry.CreateDestinationEntry();
                        MigrateNode(srcSubRegEntry, destSubRegEntry, regEntryValidator, Caller, bMigrateFiles);
                    } 
				   
                }
                
            }
        }
    }

    /// <summary>
    /// Holds one key path and one current value; subclasses read from a source and write to a
    /// destination through the abstract members.
    /// </summary>
    public abstract class RegEntry
    {
        public enum Type { SubNode, Value }
        public enum ValType { Unknown, String, DWord, Binary }

        #region Member variables
        /// <summary>
        /// Full key path, including the product root key when RegWalker builds the entry.
        /// </summary>
        public string NodeName;
        public string currentValueName;
        public bool rootProfileNode = false;

        internal ProductInfo _prodInfo;
        public Type eType;

        /// <summary>
        /// Only the field that matches CurrentValType holds the current data; the other two may
        /// keep data from earlier values.
        /// </summary>
        public ValType CurrentValType;
        public string StringVal;
        public int DWordVal;
        public byte[] ArrayVal;
        #endregion

        #region abstract methods
        internal abstract bool CreateDestinationEntry();
        internal abstract void DeleteDestinationEntry();
        internal abstract bool ValidateSource();
        internal abstract bool WriteDestinationValue(ProfileMigrator Caller);
        internal abstract StringCollection GetFiles(string profileName);
        internal abstract void CopyFiles(ProfileMigrator Caller, RegValuePair sourceValue, StringCollection sc);
        internal abstract StringCollection GetSrcValueNames();
        internal abstract object GetSrcValue(string value);
        internal abstract StringCollection GetSrcSubKeyNames();
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves NodeName and _prodInfo null, so callers fill the fields themselves, as the data
        /// file reader does for NodeName.
        /// </summary>
        internal RegEntry() { eType = Type.SubNode; }

        public RegEntry(string sourceNodeName, ProductInfo prodInfo)
        {
            NodeName = sourceNodeName;
            eType = Type.SubNode;
            _prodInfo = prodInfo;
        }
        #endregion
        #region methods
        /// <summary>
        /// value must not be null, since GetType is called on it. The type match is exact, so a
        /// long or uint is not treated as a DWord. Other types still update the name and eType but
        /// leave CurrentValType and the data fields from the previous value.
        /// </summary>
        public void SetCurrentValue(string valueName, object value)
        {
            currentValueName = valueName;
            eType = Type.Value;
            if (value.GetType() == typeof(int))
            {
                CurrentValType = ValType.DWord;
                DWordVal = (int)value;
            }
            else if (value.GetType() == typeof(string))
            {
                CurrentValType = ValType.String;
                StringVal = (string)value;
            }
            else if (value.GetType() == typeof(byte[]))
            {
                CurrentValType = ValType.Binary;
                ArrayVal = (byte[])value;
            }
        }

        /// <summary>
        /// Determines if a partial registry key string matches the registry key string of 
        /// this entry
        /// </summary>
        /// <param name="partialRegKey">The partial registry key string to match to this 
        /// entry</param>
        /// <returns>true if the strings match, else false</returns>
        internal bool RegKeyMatch(string partialRegKey)
        {
            bool bNodeMatch = false;
            bool bValueMatch = false;


            // For example, General\ACAD splits into value name ACAD and node name General, while a
            // string with no backslash is taken as a value name only.
            int pos = partialRegKey.LastIndexOf("\\");
            string valueName = null;
            string nodeName = null;
            if (pos == -1)
            {
                valueName = partialRegKey;
            }
            else
            {
                valueName = partialRegKey.Substring(pos + 1);
                nodeName = partialRegKey.Substring(0, pos);
            }

            if (valueName != null)
            {
                if (string.Compare(valueName, currentValueName, true,
                    System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    bValueMatch = true;
                }
            }

            // The node part matches when both names are null, or when NodeName ends with the given
            // node name, ignoring case.
            if (((NodeName == null) && (nodeName == null)) ||
                ((NodeName != null) && (nodeName != null) &&
                NodeName.ToLowerInvariant().EndsWith(nodeName.ToLowerInvariant())))
            {
                bNodeMatch = true;
            }
            // A match needs both parts; a matching node with a different value name gives false.
            if (bValueMatch)
            {
                return bNodeMatch;
            }
            return false;
        }
        
		
		/// applies to paths only, so you don't try to look at query values
        public string HandleMultiPath(ProfileMigrator profileMigrator)
        {
            string appendString = "";
            bool userDefault = true;

            string defaultString = (string)profileMigrator.GetDefaultEntry(this,
                profileMigrator.DestProdInfo.m_regRootKey);
            // With no destination default there is nothing to merge, and the source string is
            // returned unchanged.
            if ( defaultString == null )
            {
                return this.StringVal;
            }

            defaultString = profileMigrator.DestProdInfo.EnvVars.Expand(defaultString);
            StringCollection defaultPaths = new StringCollection();
            // Splits into at most 100 parts and drops empty ones; with more than 100 paths, the
            // last part keeps the rest of the string, separators included.
            defaultPaths.AddRange(defaultString.Split(";".ToCharArray(), 100,
                StringSplitOptions.RemoveEmptyEntries));

            string[] oldPaths = StringVal.Split(";".ToCharArray(), 100, StringSplitOptions.RemoveEmptyEntries);

            foreach (string s1 in oldPaths)
            {
                // Trailing backslashes are removed so that C:\a\ and C:\a compare equal; a path
                // made only of backslashes is skipped.
                string s = s1.TrimEnd("\\".ToCharArray());
                if (s.Length <= 0) continue;
                string s2 = profileMigrator.TranslateFilePath(s);
                s2 = s2.Trim();
                bool matched = false;

                for (int i = 0; i < defaultPaths.Count; i++)
                {
                    string strPath = defaultPaths[i];

                    // userDefault turns false when any default, encoded with destination
                    // variables, equals the first source path encoded with source variables. Only
                    // oldPaths[0] is tested.
                    if (ProfileMigrator.EqualsIgnoreCase(profileMigrator.DestProdInfo.EnvVars.Encode(strPath),
                        profileMigrator.SrcProdInfo.EnvVars.Encode(oldPaths[0])))
                    {
                        userDefault = false;
                    }

                    strPath = strPath.TrimEnd("\\".ToCharArray());

                    if (strPath.ToLowerInvariant().Equals(s2.ToLowerInvariant()))
                    {
                        matched = true;
                        break;
                    }
                }

                // Source paths not found among the defaults are collected, in source order, each
                // followed by a semicolon.
                if (!matched)
                {
                    appendString += s2 + ";";
                }
            }

            // The first source path is not a default here, so the extra paths go before the
            // defaults. If TranslateFilePath and Encode leave these paths unchanged, the source
            // C:\a;D:\b with default D:\b gives C:\a;D:\b, and the source D:\b;C:\a gives
            // D:\b;C:\a from the branch below.
            if ( userDefault )
            {
                defaultString = defaultString.TrimEnd(";".ToCharArray());
                return appendString + defaultString;
            }

            if (!defaultString.EndsWith(";") && (appendString.Length > 0))
            {
                defaultString += ";";
            }

            appendString = appendString.TrimEnd(";".ToCharArray());
            return defaultString + appendString;
        }

        protected string[] CreateFileList(string path, string extension)
        {
            // The path is expanded with this entry's product variables before the directory test.
            string strDialogPath = _prodInfo.EnvVars.Expand(path);
            if (Directory.Exists(strDialogPath))
            {
                string strPattern = "*." + extension;
                // Returns full paths of the files directly inside the folder that match the
                // extension; a missing folder gives null rather than an empty array.
                return Directory.GetFiles(strDialogPath, strPattern);
            }
            return null;
        }
        
        #endregion
    }
}
