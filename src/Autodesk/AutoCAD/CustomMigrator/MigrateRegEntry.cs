/*
 * Moves one registry node's values from a source release to a destination release, working only
 * under HKEY_CURRENT_USER, and copies or indexes the files those values point to. Every registry
 * access builds its path from the inherited NodeName passed through Migrator.StripWOWFromCURegKey.
 * WriteDestinationValue reads the inherited CurrentValType, StringVal, DWordVal and ArrayVal and
 * may rewrite them. It can hand a path value to DoRegistryPathValidation, which falls back on the
 * default location that GetDefaultFromFile finds in the destination profile's rules.
 * WriteDestinationValue opens the destination key without creating it, so CreateDestinationEntry
 * is expected to run first. GetFiles builds the file list and CopyFiles copies those files, with
 * IsFilePathValid checking targets against the migrated value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Resources;
using System.IO;
using System.Diagnostics;
using IWshRuntimeLibrary;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Registry entry for one node path under HKCU. Each source read and destination write
    /// addresses the same stripped NodeName.
    /// </summary>
    public class MigrateRegEntry : RegEntry
    {
        public MigrateRegEntry(String nodeName, ProductInfo prodInfo)
            : base(nodeName, prodInfo) { }

        /// <summary>
        /// Succeeds whenever CreateSubKey yields a handle; CreateSubKey also opens a key that
        /// already exists and builds any missing parent keys. A null NodeName returns false before
        /// the registry is touched.
        /// </summary>
        internal override bool CreateDestinationEntry()
        {
            if (NodeName == null)
                return false;

            RegistryKey currentUserKey = Registry.CurrentUser;
            RegistryKey newSubKey;
            newSubKey = currentUserKey.CreateSubKey(Migrator.StripWOWFromCURegKey(NodeName));

            if (newSubKey != null)
            {
                // Only the key's existence matters here, so the handle is released at once.
                newSubKey.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the node and everything beneath it. A missing key is skipped, and no exception
        /// leaves this method: a missing entry is swallowed and other system errors are logged.
        /// </summary>
        internal override void DeleteDestinationEntry()
        {
            if (NodeName == null)
                return;
            RegistryKey currentUserKey = Registry.CurrentUser;
            try
            {
                // Opening read-only serves as the existence test, so DeleteSubKeyTree is only
                // called for a key that was present when checked.
                RegistryKey oldKey = currentUserKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName));
                if (oldKey != null)
                {
                    oldKey.Close();
                    // DeleteSubKeyTree removes the key together with all of its subkeys; the test
                    // handle is already closed.
                    currentUserKey.DeleteSubKeyTree(Migrator.StripWOWFromCURegKey(NodeName));
                }
            }
            catch (ArgumentException)
            {
                // Do nothing, entry missing!
            }
            catch (SystemException se)
            {
                // Reached for system errors other than ArgumentException, for example an access
                // refusal from the registry; the failure is logged and the method returns
                // normally.
                Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, String.Format("User does not have proper permission to write to this key. But they should because it is in HKCU. Name:{0} Msg:{1}",
                  NodeName, se.Message));
            }
        }

        /// <summary>
        /// True only when the node opens read-only under HKCU; the key is not kept open.
        /// </summary>
        internal override bool ValidateSource()
        {
            RegistryKey CURegKey = Registry.CurrentUser;
            RegistryKey regSubKey = CURegKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName));

            if (regSubKey == null)
                return false;

            regSubKey.Close();
            return true;
        }

        // Returns true if value is copied successfully else false
        internal override bool WriteDestinationValue(ProfileMigrator profileMigrator)
        {
            // Returns true both when a value is written and when it is deliberately skipped;
            // returns false for a null NodeName, an unhandled value type, or a caught system
            // exception.
            if (NodeName == null)
                return false;

            Boolean retVal = true;
            RegistryKey hMigKey = null;
            try
            {
                RegistryKey CURegKey = Registry.CurrentUser;
                // Opened writable but not created. If the key is missing, hMigKey is null and the
                // first SetValue throws a NullReferenceException, which the SystemException
                // handler turns into false; entries that end as Ignore return true without
                // writing.
                hMigKey = CURegKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName), true);
                // Only Ignore changes behaviour below: Migrate and Copy both lead to the value
                // being written.
                RegWalker.RegEntryAction action = RegWalker.RegEntryAction.Migrate;
                String updatedVal = null;

                switch (CurrentValType)
                {
                    case ValType.String:
                        if (ProfileMigrator.IsMultiPath(this))
                        {
                            /// Translate MultiPath System variable (ACAD_MAIN,ACAD_SUPPORT,ACAD_FONTS) to 18
                            updatedVal = HandleMultiPath(profileMigrator);
                            // An empty result from HandleMultiPath marks the list as unchanged,
                            // and the write is then skipped.
                            if (updatedVal.Length == 0)
                            {
                                /// no change in original path so don't ACTUALLY SET THE REGISTRY, just log one message
                                action = RegWalker.RegEntryAction.Ignore;
                            }
                            else
                            {
                                /// path changed so proceed and SET THE REGISTRY
                                StringVal = updatedVal;
                            }
                        }
                        else if (RegKeyMatch("Editor Configuration\\MainDictionary"))
                        {
                            /// Translate "locale" -> 18.0

                            if (profileMigrator.SrcProdInfo.IsBeforeSpago())
                            {
                                // For sources before Spago the dictionary value is not written;
                                // for later sources it is written with StringVal as it stands,
                                // untranslated.
                                action = RegWalker.RegEntryAction.Ignore;
                            }
                            else
                            {
                                action = RegWalker.RegEntryAction.Migrate;
                            }
                        }
                        else
                        {
                            /// Translate path from 17 to 18
                            updatedVal = profileMigrator.TranslateFilePath(StringVal);

                            // Example for a user migration: StringVal "%X%\Support" expands to
                            // C:\Old\Support but translates to C:\New\Support; the two differ, so
                            // nothing is written. Machine migrations always skip this test and go
                            // on to the default comparison.
                            if (profileMigrator.SrcProdInfo.m_migrationType != ProductInfo.MigrationType.Machine &&
                                !ProfileMigrator.EqualsIgnoreCase(updatedVal, _prodInfo.EnvVars.Expand(StringVal)))
                            {
                                /// For user migrations, if the 17 path is different from the 17 default, 
                                /// don't set it in the 18 registry, it was part of the 17 custom settings
                                action = RegWalker.RegEntryAction.Ignore;
                            }
                            else
                            {
                                // The default is looked up under the destination root key and
                                // compared, ignoring case, with the untranslated StringVal.
                                // Example: default "C:\Fonts" and StringVal "c:\fonts" match, so
                                // nothing is written; any difference writes the translated path.
                                String srcDefaultVal = (String)profileMigrator.GetDefaultEntry(this, profileMigrator.DestProdInfo.m_regRootKey);

                                if (srcDefaultVal != null && ProfileMigrator.EqualsIgnoreCase(srcDefaultVal, StringVal))
                                {
                                    // If default value is unchanged, don't set registry setting so it doesn't get locked.
                                    action = RegWalker.RegEntryAction.Ignore;
                                }
                                else
                                {
                                    action = RegWalker.RegEntryAction.Copy;
                                    StringVal = updatedVal;
                                }
                            }
                        }

                        if (action != RegWalker.RegEntryAction.Ignore)
                        {
                            // Path validation runs only when the destination profile has a default
                            // rule for this node, because every fallback inside
                            // DoRegistryPathValidation substitutes that default.
                            if (GetDefaultFromFile(profileMigrator) != null)
                            {
                                DoRegistryPathValidation(profileMigrator);
                            }

                            // Passing a string makes SetValue store a plain string value, so an
                            // expandable value read from the source is written back as a plain
                            // string.
                            hMigKey.SetValue(currentValueName, StringVal);
                        }

                        break;

                    case ValType.DWord:
                        // Outside AutoCAD and LT sources this branch changes nothing, so the
                        // action stays Migrate and DWordVal is written as read.
                        if (RegKeyMatch("General\\DefaultFormatForSave"))
                        {
                            /// Only for AutoCAD and AutoCAD LT:
                            /// Replace older 2004 and 2000 dwg formats with 2007; 
                            /// Replace 13 and 14 formats with 2000
                            if (profileMigrator.SrcProdInfo.isAcad || profileMigrator.SrcProdInfo.isLT)
                            {
                                // The resource text has its {0} filled with the destination
                                // product and is only logged when an R13 or R14 format is replaced
                                // below.
                                String res = ProfileMigrator.LocalResources.GetString("SAVE_FILE_FORMAT");
                                res = String.Format(res, profileMigrator.DestProdInfo.m_product);

                                // 2004 dwg from an older release becomes 2007 dwg
                                if (DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.k2004_dwg) &&
                                    profileMigrator.SrcProdInfo.IsBeforePostRio())
                                {
                                    // The checks below run in order on the same DWordVal, so a
                                    // value changed here is compared again by the later tests.
                                    DWordVal = Convert.ToInt32(ProfileMigrator.FileFormat.k2007_dwg);
                                }

                                // If user has 2000, Match Converter behavior and use 2007 dwg.
                                if (DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.k2000_dwg) &&
                                    profileMigrator.SrcProdInfo.IsBeforeRedDeer())
                                {
                                    // Runs before the R13 and R14 checks, so an R13 or R14 value
                                    // that becomes 2000 dwg below is not carried on to 2007 in
                                    // this pass.
                                    DWordVal = Convert.ToInt32(ProfileMigrator.FileFormat.k2007_dwg);
                                }

                                // Example: R14 dwg from any source becomes 2000 dwg and one
                                // message goes to both the user log and the error log.
                                if (DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.kR13_dwg) ||
                                    DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.kR14_dwg))
                                {
                                    DWordVal = Convert.ToInt32(ProfileMigrator.FileFormat.k2000_dwg);
                                    profileMigrator.UserLogger(res);
                                    Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, res);
                                }

                                // DXF formats follow the same rule: R13 and R14 dxf become 2000
                                // dxf with the same message.
                                if (DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.kR13_dxf) ||
                                    DWordVal == Convert.ToInt32(ProfileMigrator.FileFormat.kR14_dxf))
                                {
                                    DWordVal = Convert.ToInt32(ProfileMigrator.FileFormat.k2000_dxf);
                                    profileMigrator.UserLogger(res);
                                    Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, res);
                                }

                                // Marks the value as written even when none of the format tests
                                // changed it.
                                action = RegWalker.RegEntryAction.Copy;
                            }
                        }
                        else if (RegKeyMatch("General\\NoStartUpDialog"))
                        {
                            RegistryKey CURegKeySU = Registry.CurrentUser;
                            // Example: a NodeName ending in "P\General\NoStartUpDialog" becomes
                            // "<destination root>\Profiles\P\General\", the key that holds the
                            // destination's UseStartUpDialog value.
                            String regKeySU = profileMigrator.DestProdInfo.m_regRootKey + "\\Profiles\\" +
                              NodeName.Replace("NoStartUpDialog", "");
                            // OpenSubKey does not create the key, so if the destination profile's
                            // General key is missing nothing is written.
                            RegistryKey regSubKeySU = CURegKeySU.OpenSubKey(Migrator.StripWOWFromCURegKey(regKeySU), true);
                            if (regSubKeySU != null)
                            {
                                // The integer overload writes a DWORD value of 0.
                                regSubKeySU.SetValue("UseStartUpDialog", 0);
                                regSubKeySU.Close();
                            }

                            // The source value itself is never written; its meaning is carried
                            // only by UseStartUpDialog.
                            action = RegWalker.RegEntryAction.Ignore;
                        }
                        else if (RegKeyMatch("General Configuration\\Use TODAY as Startup dialog"))
                        {
                            RegistryKey CURegKeyGC = Registry.CurrentUser;
                            // The value path is swapped for "\General", so the setting lands in
                            // the same destination profile key that the NoStartUpDialog branch
                            // writes.
                            String regKeyGC = profileMigrator.DestProdInfo.m_regRootKey + "\\Profiles\\" +
                              NodeName.Replace("\\General Configuration\\Use TODAY as Startup dialog", "\\General");
                            RegistryKey regSubKeyGC = CURegKeyGC.OpenSubKey(Migrator.StripWOWFromCURegKey(regKeyGC), true);
                            // Writes 1 only when UseStartUpDialog is absent. If NoStartUpDialog
                            // was handled first, its 0 stays; if this branch runs first,
                            // NoStartUpDialog later overwrites the 1. Either way 0 ends up winning
                            // when both apply to one profile.
                            if (regSubKeyGC != null && regSubKeyGC.GetValue("UseStartUpDialog") == null)
                            {
                                regSubKeyGC.SetValue("UseStartUpDialog", 1);
                            }
                            if (regSubKeyGC != null)
                                regSubKeyGC.Close();

                            action = RegWalker.RegEntryAction.Ignore;
                        }

                        if (action != RegWalker.RegEntryAction.Ignore)
                        {
                            // DWordVal may have been changed by the save-format rules above.
                            hMigKey.SetValue(currentValueName, DWordVal);
                        }

                        break;

                    case ValType.Binary:
                        // Binary data is written unchanged through the byte-array overload, with
                        // no translation or rule checks.
                        hMigKey.SetValue(currentValueName, ArrayVal);

                        break;

                    default:
                        // Other value types are not written; the key is still closed by the
                        // finally block.
                        retVal = false;
                        break;
                }
            }
            catch (SystemException se)
            {
                retVal = false;
                // Only the value name is logged; the error is not rethrown.
                Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, String.Format("User does not have proper permission to write to this key. But they should because it is in HKCU. Name:{0} Msg:{1}",
                  currentValueName, se.Message));
            }
            finally
            {
                // Runs on every path, including early breaks and caught exceptions, so the
                // writable handle never outlives the call.
                if (hMigKey != null)
                    hMigKey.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Rewrites StringVal so that each path points to a place that exists, creating missing
        /// folders on fixed drives and substituting the profile default for unreachable network,
        /// UNC, relative or removable locations. A multi-path list is rebuilt entry by entry; a
        /// single value is checked through its directory.
        /// </summary>
        internal void DoRegistryPathValidation(ProfileMigrator profileMigrator)
        {
            // Only do the validation for NodeKeys in the "GetNonStandardFilePaths" array.

            if (ProfileMigrator.IsMultiPath(this))
            {
                // RemoveEmptyEntries drops empty pieces, and the count of 100 keeps any text after
                // the 99th separator together in the last element.
                String[] strPaths = StringVal.Split(new char[] { ';' },
                  100, StringSplitOptions.RemoveEmptyEntries);
                // The list is rebuilt by appending, so entries that are dropped leave no trace in
                // the result.
                StringVal = "";
                Boolean pathReplaced = false;
                for (int i = 0; i < strPaths.Length; i++)
                {
                    String strPath = strPaths[i];
                    String delimiter = "";
                    String errorString = "";
                    bool badPath = false;
                    // A separator goes only between entries already appended, so a dropped
                    // entry leaves no empty place in the list.
                    if (StringVal.Length > 0)
                    {
                        delimiter = ";";
                    }

                    if (strPath.Length == 0)
                        continue;

                    if (strPath.Contains("%"))
                    {
                        // The expanded form is what gets appended, so a kept entry that contained
                        // variables is written back expanded.
                        strPath = _prodInfo.EnvVars.Expand(strPath);
                    }

                    badPath = false;

                    try
                    {
                        DriveInfo dInfo = null;
                        Boolean useDefaultPath = false;

                        String szRoot = Path.GetPathRoot(strPath);
                        // A length of three means a drive-letter root such as "C:\". A UNC path
                        // ("\\srv\share" has root length 10), a relative path (empty root) or a
                        // bare "C:" all take the default-path route.
                        if (szRoot != null && szRoot.Length == 3)
                        {
                            dInfo = new DriveInfo(szRoot);
                            if (dInfo.DriveType == DriveType.Network)
                            {
                                useDefaultPath = true;
                            }
                        }
                        else
                        {
                            // It could be a UNC path. In that case we need to use the default.
                            useDefaultPath = true;
                        }

                        // Network and UNC entries are kept only if the folder exists. Example:
                        // "N:\a;N:\b;C:\c" with both network folders missing and default D gives
                        // "D;C:\c"; pathReplaced stops D being added twice, so the second missing
                        // entry simply vanishes.
                        if (useDefaultPath)
                        {
                            if (!Directory.Exists(strPath))
                            {
                                // The saved path is on a network location that is missing.
                                // Get the original default
                                // Replace it if exists, otherwise log error.

                                String value = GetDefaultFromFile(profileMigrator);

                                // With no default rule, the missing entry is dropped and nothing
                                // replaces it.
                                if (value != null)
                                {
                                    if (!pathReplaced)
                                    {
                                        StringVal += delimiter + value;
                                    }
                                    pathReplaced = true;

                                    errorString = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_NETWORK_PATH_CHGD");
                                    errorString = String.Format(errorString, strPath, value);
                                }
                            }
                            else
                            {
                                StringVal += delimiter + strPath;
                            }
                        }
                        else if (dInfo != null && dInfo.DriveType == DriveType.Fixed)
                        {
                            // Validate Local paths, if the path is missing, create it.
                            if (!Directory.Exists(strPath))
                            {
                                try
                                {
                                    // A fixed-drive folder that can be created is kept, and the
                                    // loop moves to the next entry.
                                    Directory.CreateDirectory(strPath);
                                    StringVal += delimiter + strPath;
                                    continue;
                                }
                                catch
                                {
                                    // Falls through to the default substitution below.
                                    badPath = true;
                                }
                            }

                            if (!badPath)
                            {
                                // Path is valid and/or created, so go to the next search path.
                                StringVal += delimiter + strPath;
                                continue;
                            }

                            // Folder can't be made for some reason so use the default. 
                            // (Example: Test group created random networked folders on a machine 
                            //  that got disconnected later. Scenario).
                            // Get the original default, replace it if exists, otherwise log error.

                            String value = GetDefaultFromFile(profileMigrator);

                            // Same once-only substitution as for network entries; a fixed entry
                            // whose folder can't be created is otherwise dropped.
                            if (value != null)
                            {
                                if (!pathReplaced)
                                {
                                    StringVal += delimiter + value;
                                }
                                pathReplaced = true;

                                errorString = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_LOCAL_PATH_CHGD");
                                errorString = String.Format(errorString, strPath, value);
                            }
                        }
                        else
                        {
                            // null or removable path, so use the default.
                            // Get the original default, replace it if exists, otherwise log error.

                            String value = GetDefaultFromFile(profileMigrator);

                            // Reached for drive types other than network and fixed, such as
                            // removable, optical or RAM drives; those entries are always replaced
                            // by the default or dropped.
                            if (value != null)
                            {
                                if (!pathReplaced)
                                {
                                    StringVal += delimiter + value;
                                }
                                pathReplaced = true;

                                errorString = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_REMOVABLE_PATH_CHGD");
                                errorString = String.Format(errorString, strPath, value);
                            }
                        }
                    }
                    catch
                    {
                        // An entry that could not be checked is kept as it is.
                        StringVal += delimiter + strPath;
                    }
                }
                return;
            }

            // Single-path mode: the directory part of StringVal is checked, and StringVal keeps
            // its original form unless the whole value is replaced by the default.
            String strError = "";

            // Any exception in this block lands in the empty handler at the end and leaves
            // StringVal as last assigned; for example, GetDirectoryName gives null for a root such
            // as "C:\", and the length check then throws.
            try
            {
                if (StringVal.Length == 0)
                    return;
                String szDir = Path.GetDirectoryName(StringVal);
                // A bare file name has an empty directory part and is left unchanged.
                if (szDir.Length == 0)
                    return;

                if (szDir.Contains("%"))
                {
                    // Only the copy used for checking is expanded; StringVal itself keeps its
                    // variables.
                    szDir = _prodInfo.EnvVars.Expand(szDir);
                }

                DriveInfo dInfo = null;
                Boolean useDefaultPath = false;

                String szRoot = Path.GetPathRoot(szDir);
                if (szRoot != null && szRoot.Length == 3)
                {
                    dInfo = new DriveInfo(szRoot);
                    if (dInfo.DriveType == DriveType.Network)
                    {
                        useDefaultPath = true;
                    }
                }
                else
                {
                    // It could be a UNC path. In that case we need to use the default.
                    useDefaultPath = true;
                }

                // A network or UNC directory that exists is left as it is; a missing one is
                // replaced by the default, which takes the place of the entire value, file name
                // included.
                if (useDefaultPath)
                {
                    // Network path, make sure it exists before using it
                    // Get the original default, replace it if exists, otherwise log error.

                    if (!Directory.Exists(szDir))
                    {
                        String value = GetDefaultFromFile(profileMigrator);

                        if (value != null)
                        {
                            StringVal = value;

                            strError = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_NETWORK_PATH_CHGD");
                            strError = String.Format(strError, szDir, StringVal);
                        }
                    }
                }
                else if (dInfo != null && dInfo.DriveType == DriveType.Fixed)
                {
                    // Validate Local paths, if the path is missing, create it.
                    if (!Directory.Exists(szDir))
                    {
                        try
                        {
                            // On a fixed drive a missing directory is created and StringVal is
                            // kept; only a failure to create it brings in the default.
                            Directory.CreateDirectory(szDir);
                        }
                        catch (Exception)
                        {
                            // Folder can't be made for some reason so use the default. 
                            // (Example: User moved the the profile dir through IE)
                            // Get the original default and replace the value
                            // else log error.
                            String value = GetDefaultFromFile(profileMigrator);

                            if (value != null)
                            {
                                StringVal = value;

                                strError = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_LOCAL_PATH_CHGD");
                                strError = String.Format(strError, szDir, StringVal);
                            }
                        }
                    }
                }
                else
                {
                    // null or removable path, so use the default.
                    // Get the original default, replace it if exists, otherwise log error.
                    String value = GetDefaultFromFile(profileMigrator);

                    if (value != null)
                    {
                        // Removable and other drive types always take the default when one exists,
                        // whether or not the folder is present.
                        StringVal = value;

                        strError = ProfileMigrator.LocalResources.GetString("LOG_REGISTRY_REMOVABLE_PATH_CHGD");
                        strError = String.Format(strError, szDir, StringVal);
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Tells whether the target file's folder is one that the migrated value points at.
        /// </summary>
        internal Boolean IsFilePathValid(ProfileMigrator profileMigrator, String target)
        {
            if (ProfileMigrator.IsMultiPath(this))
            {
                // Multi-path: true when the target's directory equals any stored entry, ignoring
                // case. Example: target "C:\Tex\a.bmp" gives "C:\Tex", which matches the list
                // "C:\Tex;D:\x". Entries are compared as stored, without expanding variables, and
                // a trailing separator counts as a difference.
                String[] strPaths = StringVal.Split(new char[] { ';' },
                  100, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < strPaths.Length; i++)
                {
                    if (strPaths[i].Length == 0)
                        continue;

                    String strPath = strPaths[i];
                    String szDir = Path.GetDirectoryName(target);

                    if (ProfileMigrator.EqualsIgnoreCase(szDir, strPath))
                    {
                        // We have a valid path in the registry

                        return true;
                    }
                }

                return false; // We have invalid path in the registry
            }

            // Single value: the directories of the target and of StringVal must match, ignoring
            // case.
            String currPath = Path.GetDirectoryName(target);
            String regPath = Path.GetDirectoryName(StringVal);

            return ProfileMigrator.EqualsIgnoreCase(currPath, regPath);
        }
        /// <summary>
        /// Get the original default value from the MigrationAppProfile
        /// file specified as an argument to the profile migrator .
        /// </summary>
        internal String GetDefaultFromFile(ProfileMigrator profileMigrator)
        {
            // Null when no destination profile or rule array was supplied.
            if ((profileMigrator.DestProfile == null) ||
                (profileMigrator.DestProfile.TransRule == null))
                return null;

            // Rules are scanned in array order and the first one with a non-null DefaultLocation
            // whose source key matches this node wins; null when none match.
            for (int i = 0; i < profileMigrator.DestProfile.TransRule.Length; i++)
            {
                MigrationAppProfileTransRule rule = profileMigrator.DestProfile.TransRule[i];
                if (rule.DefaultLocation != null && RegKeyMatch(rule.SrcRegKey))
                {
                    return rule.DefaultLocation;
                }
            }
            return null;
        }

        // Copy files associated with this nodename 
        internal override void CopyFiles(ProfileMigrator profileMigrator,
          RegValuePair sourceValue, StringCollection actualFilePaths)
        {
            String strLog = "";

            // files supplies the names used to build targets, and actualFilePaths supplies the
            // source files to test and copy. Both are read at the same index, so they must be
            // parallel and actualFilePaths at least as long; a shorter one throws, and the
            // branch's handler catches it.
            StringCollection files = actualFilePaths; // from known list
            if (sourceValue != null)
                files = sourceValue.Files; // from app generated list

            // Each of the three branches has its own handler, so one failing file stops the rest
            // of that loop, logs the error and sets the global error flag.
            if (RegKeyMatch("General\\AVEMAPS"))
            {
                try
                {
                    for (int nIdx = 0; nIdx < files.Count; nIdx++)
                    {
                        // Only files that still exist on disk are copied; missing ones are skipped
                        // silently.
                        if (File.Exists(actualFilePaths[nIdx]))
                        {
                            String strTargetNameFile = files[nIdx];
                            // The source variables turn the path into its variable form so that
                            // its folder can be compared with the literal
                            // "%RoamableRootFolder%Textures".
                            String strSrcFile = profileMigrator.SrcProdInfo.EnvVars.Encode(files[nIdx]);
                            // A file in the roamable Textures folder is redirected to the All
                            // Users root before translation.
                            if (ProfileMigrator.EqualsIgnoreCase(Path.GetDirectoryName(strSrcFile), "%RoamableRootFolder%Textures"))
                            {
                                // Only these redirected files use the variable form; others are
                                // translated from their name in files.
                                strTargetNameFile = strSrcFile.Replace("%RoamableRootFolder%", "%AllUsersRootFolder%");
                            }

                            strTargetNameFile = profileMigrator.TranslateFilePath(strTargetNameFile);
                            // A target folder that the migrated path list does not name is swapped
                            // for the default location plus the bare file name; with no default
                            // the target becomes empty and the file is skipped.
                            if (!IsFilePathValid(profileMigrator, strTargetNameFile))
                            {
                                String justTheFileName = Path.GetFileName(strTargetNameFile);
                                strTargetNameFile = "";

                                String strDefaultPath = GetDefaultFromFile(profileMigrator);
                                if (strDefaultPath != null)
                                {
                                    strTargetNameFile = strDefaultPath;
                                    strTargetNameFile += System.IO.Path.DirectorySeparatorChar + justTheFileName;
                                }
                            }

                            // Copy to the target only if it's keypath is valid
                            if (strTargetNameFile.Length > 0)
                            {
                                // Overwrites any file already at the target.
                                File.Copy(actualFilePaths[nIdx], strTargetNameFile, true);
                                strLog = String.Format(ProfileMigrator.LocalResources.GetString("COPY_SUMMARY"),
                                  files[nIdx], strTargetNameFile);
                                profileMigrator.UserLogger(strLog);
                                Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.FileCopy, strLog);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    strLog = String.Format(ProfileMigrator.LocalResources.GetString("ERROR_FILE_IO"), e.Message);
                    profileMigrator.UserLogger(strLog);
                    Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, strLog);
                    Migrator.m_bErrors = true;
                }
            }
            else if (RegKeyMatch("General\\PrinterConfigDir"))
            {
                // The source's roamable root comes from its variables, which a data file source
                // carries too; its registry key may not exist for this user.
                String strDefaultPlotters = profileMigrator.SrcProdInfo.EnvVars.GetValue("RoamableRootFolder")
                                            + "plotters";
                // Any folder other than the source default gets a product-named subfolder holding
                // a shortcut to the destination's plotter wizard, and every file is copied flat
                // into it. The default folder instead sends each file to its translated path. The
                // comparison is on exact text, ignoring case.
                try
                {
                    String strBasePathForPCP = "";
                    if (!ProfileMigrator.EqualsIgnoreCase(strDefaultPlotters, StringVal))
                    {
                        strBasePathForPCP = StringVal + "\\" + ProfileMigrator.LocalResources.GetString("PC3_FILES_DIR");
                        // The {0} in the resource text is filled with this entry's product name.
                        strBasePathForPCP = String.Format(strBasePathForPCP, _prodInfo.m_productName);

                        Directory.CreateDirectory(strBasePathForPCP);
                        // Create the link 
                        IWshRuntimeLibrary.WshShell sh = new IWshRuntimeLibrary.WshShell();
                        // CreateShortcut only builds the shortcut in memory; it reaches the disk
                        // with Save below, overwriting any shortcut of that name.
                        IWshRuntimeLibrary.IWshShortcut shLink = (IWshRuntimeLibrary.IWshShortcut)
                          sh.CreateShortcut(strBasePathForPCP + "\\" +
                            ProfileMigrator.LocalResources.GetString("ADD_PLOT_WIZARD_LNK") + ".lnk");
                        // The wizard's path is the destination install directory joined directly
                        // to the file name, with no separator added here.
                        shLink.TargetPath = Migrator.GetAppInstallDir(profileMigrator.DestProdInfo.m_regRootKey) + "AddPlWiz.exe";
                        shLink.Description = "Autodesk Hardcopy Add-A-Plotter Wizard";
                        shLink.WorkingDirectory = strBasePathForPCP;
                        shLink.IconLocation = Migrator.GetAppInstallDir(profileMigrator.DestProdInfo.m_regRootKey) + "AddPlWiz.exe, 0";
                        shLink.Save();
                    }

                    for (int nIdx = 0; nIdx < files.Count; nIdx++)
                    {
                        if (File.Exists(actualFilePaths[nIdx]))
                        {
                            // Path given has no basepath prepended to it
                            String strTargetFileName;
                            // A non-empty base path means the custom-folder route was taken above.
                            if (strBasePathForPCP.Length > 0)
                            {
                                strTargetFileName = strBasePathForPCP + "\\" + Path.GetFileName(files[nIdx]);
                            }
                            else
                            {
                                // It is empty because it was the default path
                                strTargetFileName = profileMigrator.TranslateFilePath(files[nIdx]);
                            }

                            // CreateDirectory is skipped for folders that already exist.
                            String szDir = System.IO.Path.GetDirectoryName(strTargetFileName);

                            if (!Directory.Exists(szDir))
                            {
                                Directory.CreateDirectory(szDir);
                            }

                            File.Copy(actualFilePaths[nIdx], strTargetFileName, true);
                            strLog = String.Format(ProfileMigrator.LocalResources.GetString("COPY_SUMMARY"),
                              files[nIdx], strTargetFileName);
                            profileMigrator.UserLogger(strLog);
                            Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.FileCopy, strLog);
                        }
                    }
                }
                catch (Exception e)
                {
                    strLog = String.Format(ProfileMigrator.LocalResources.GetString("ERROR_FILE_IO"), e.Message);
                    profileMigrator.UserLogger(strLog);
                    Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, strLog);
                    Migrator.m_bErrors = true;
                }
            }
            else
            {
                // Copy to the current corresponding location of the file which
                // translatedFilePath stored earlier 
                try
                {
                    // Default case: each existing file goes to its translated location, with its
                    // folder created first when missing.
                    for (int nIdx = 0; nIdx < files.Count; nIdx++)
                    {
                        if (File.Exists(actualFilePaths[nIdx]))
                        {
                            String strTargetNameFile = profileMigrator.TranslateFilePath(files[nIdx]);
                            String szDir = System.IO.Path.GetDirectoryName(strTargetNameFile);

                            if (!Directory.Exists(szDir))
                            {
                                Directory.CreateDirectory(szDir);
                            }

                            File.Copy(actualFilePaths[nIdx], strTargetNameFile, true);
                            strLog = String.Format(ProfileMigrator.LocalResources.GetString("COPY_SUMMARY"),
                              files[nIdx], strTargetNameFile);
                            profileMigrator.UserLogger(strLog);
                            Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.FileCopy, strLog);
                        }
                    }
                }
                catch (Exception e)
                {
                    strLog = String.Format(ProfileMigrator.LocalResources.GetString("ERROR_FILE_IO"), e.Message);
                    profileMigrator.UserLogger(strLog);
                    Migrator.logger.LogXMLElement(LogOperation.Registry, LogCategory.Error, strLog);
                    Migrator.m_bErrors = true;
                }
            }
        }

        // Get all files referenced in this registry node (assumes registry 
        // is under HKLM side)
        internal override StringCollection GetFiles(String profileName)
        {
            // Files for most nodes are indexed only when the value still equals the release
            // default folder, so custom folders contribute nothing. Nodes not matched below return
            // an empty collection, never null.
            StringCollection Files = new StringCollection();

            if (RegKeyMatch("General\\ACAD") || RegKeyMatch("General\\Support"))
            {
                String szFile = null;
                // A null or empty profile name searches the default support paths; otherwise the
                // search uses that profile's key under the product root.
                if (profileName == null || profileName.Length == 0)
                {
                    szFile = Migrator.FindFirstDefaultSupportFile(_prodInfo.isAcad, "bigfont.ini", _prodInfo.m_regRootKey);
                }
                else
                {
                    szFile = Migrator.FindFirstProfileSupportFile(_prodInfo.isAcad, "bigfont.ini", _prodInfo.m_regRootKey + "\\profiles\\" + profileName);
                }
                /// Need to find a default / local file bigfont
                if (szFile != null && File.Exists(szFile))
                {
                    // Only a file that was found and still exists is added.
                    Files.Add(szFile);
                }
            }
            else if (RegKeyMatch("General\\PrinterDescDir"))
            {
                String szRoamablePlotters = Migrator.GetRoamableRootFolder(_prodInfo.m_regRootKey) +
                                            "Plotters\\PMP Files";

                // PMP files are indexed only when the value equals the roamable "Plotters\PMP
                // Files" folder, compared ignoring case.
                if (ProfileMigrator.EqualsIgnoreCase(szRoamablePlotters, StringVal))
                {
                // We have the default path, so index
                
                    String[] arrPmpFiles = CreateFileList(StringVal, "pmp");

                    if (arrPmpFiles != null)
                        Files.AddRange(arrPmpFiles);
                }
            }
            else if (RegKeyMatch("General\\PrinterStyleSheetDir"))
            {
                String szRoamablePlots = Migrator.GetRoamableRootFolder(_prodInfo.m_regRootKey) +
                                      "Plot Styles";

                if (ProfileMigrator.EqualsIgnoreCase(szRoamablePlots, StringVal))
                {
                //We have the default path, so index for the CTB and STB files
                
                    String[] arrStbFiles = CreateFileList(StringVal, "stb");

                    if (arrStbFiles != null)
                        Files.AddRange(arrStbFiles);

                    // Both STB and CTB files from the default folder go into the list, STB first.
                    arrStbFiles = CreateFileList(StringVal, "ctb");

                    if (arrStbFiles != null)
                        Files.AddRange(arrStbFiles);

                }
                else
                {
                    // For a custom folder no files are listed. WSH's CreateShortcut opens an
                    // existing .lnk or starts an empty one, so an empty TargetPath means no
                    // shortcut exists there and nothing is saved.
                    WshShell sh = new WshShell();
                    IWshShortcut shLink = (IWshShortcut)sh.CreateShortcut(StringVal + "\\" +
                                          ProfileMigrator.LocalResources.GetString("ADD_PLOT_STYLE_LNK") + ".lnk");
                    if (shLink.TargetPath.Length > 0)
                    {
                        // An existing shortcut is retargeted to this product's style-sheet wizard
                        // and saved back in place, a disk change made while only listing files.
                        shLink.TargetPath = Migrator.GetAppInstallDir(_prodInfo.m_regRootKey) + "StyShWiz.exe";
                        shLink.WorkingDirectory = StringVal;
                        shLink.IconLocation = Migrator.GetAppInstallDir(_prodInfo.m_regRootKey) + "StyShWiz.exe, 0";
                        shLink.Save();
                    }
                }
            }
            else
            {
                if (RegKeyMatch("General\\AVEMAPS"))
                {
                    // Older sources keep textures under the local root folder; each expanded list
                    // entry equal to that folder has all its files indexed.
                    if (_prodInfo.IsBeforePostRio())
                    {
                        //Process the textures in the local Docs&Settings folder

                        String strDefaultTextures = Migrator.GetLocalRootFolder(_prodInfo.m_regRootKey) +
                                      "Textures";

                        // Entries are expanded one at a time, so a list can mix variable and
                        // literal paths.
                        String[] strPaths = StringVal.Split(new char[] { ';' },
                            100, StringSplitOptions.RemoveEmptyEntries);

                        foreach (String path in strPaths)
                        {
                            // We don't know how to handle paths that use roaming root right now...

                            String szExpandedValue = _prodInfo.EnvVars.Expand(path);

                            if (ProfileMigrator.EqualsIgnoreCase(strDefaultTextures, szExpandedValue))
                            {
                                // We have the default path, so index for the BMP files

                                String[] arrTexFiles = CreateFileList(szExpandedValue, "*.*");

                                if (arrTexFiles != null)
                                    Files.AddRange(arrTexFiles);
                            }
                        }
                    }
                    else
                    {
                        //Process the textures in the All Users\"Application root"folder

                        StringCollection settingsFolders = new StringCollection();

                        // Newer sources keep textures in the All Users folder and its Bump and
                        // Cutout subfolders; only list entries matching one of these three are
                        // indexed.
                        settingsFolders.Add(Migrator.GetAllUsersFolder(_prodInfo.m_regRootKey) + "Textures");
                        settingsFolders.Add(Migrator.GetAllUsersFolder(_prodInfo.m_regRootKey) + "Textures\\Bump");
                        settingsFolders.Add(Migrator.GetAllUsersFolder(_prodInfo.m_regRootKey) + "Textures\\Cutout");


                        String[] strPaths = StringVal.Split(new char[] { ';' },
                            100, StringSplitOptions.RemoveEmptyEntries);

                        foreach (String path in strPaths)
                        {
                            // We don't know how to handle paths that use roaming root right now...
                            String szExpandedValue = _prodInfo.EnvVars.Expand(path);

                            // A result of -1 means the expanded entry is not one of the three
                            // folders.
                            int index = ProfileMigrator.StringCollectionContains(szExpandedValue, settingsFolders);

                            if (index > -1)
                            {
                                // We have the default path, so index for the files

                                String[] arrTexFiles = CreateFileList(szExpandedValue, "*.*");

                                if (arrTexFiles != null)
                                    Files.AddRange(arrTexFiles);
                            }
                        }
                    }
                }
                else if (RegKeyMatch("General\\TemplatePath"))
                {
                    //Check to see if we have any drawings in the default template path
                    //If so, copy them and change the registry accordingly
                    String strTemplatePath = Migrator.GetLocalRootFolder(_prodInfo.m_regRootKey) + "Template";

                    // Template files are indexed only when the value equals the local root
                    // "Template" folder.
                    if (ProfileMigrator.EqualsIgnoreCase(strTemplatePath, StringVal))
                    {
                        // We have the default path, so index for the Template files

                        String[] arrTemplateFiles = CreateFileList(StringVal, "*.*");

                        if (arrTemplateFiles != null)
                            Files.AddRange(arrTemplateFiles);
                    }
                }
                else if (RegKeyMatch("General\\PrinterConfigDir"))
                {
                    // PC3 files are indexed from whatever folder the value names, default or not.
                    String szConfigPath = Migrator.GetRoamableRootFolder(_prodInfo.m_regRootKey) + "plotters";

                    // Index all PC3 files in this path
                    String[] pcpFiles = CreateFileList(StringVal, "pc3");

                    if (pcpFiles != null)
                        Files.AddRange(pcpFiles);
                }
            }
            // May be empty, but never null.
            return Files;
        }

        // Get all value names within this registry node  
        internal override StringCollection GetSrcValueNames()
        {
            // Reads the source from the HKCU node.
            RegistryKey CURegKey = Registry.CurrentUser;
            RegistryKey regSubKey = CURegKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName));

            // Null signals a missing key, unlike an empty collection for a key that has no values.
            if (regSubKey == null)
                return null;

            // The names are read before the handle is closed, and the collection is built
            // afterwards.
            String[] szValueNames = regSubKey.GetValueNames();
            regSubKey.Close();
            StringCollection szValNameCol = new StringCollection();
            szValNameCol.AddRange(szValueNames);
            return szValNameCol;
        }

        /// <summary>
        /// Returns null both for a missing key and for a missing value, so callers cannot tell the
        /// two apart. GetValue without options expands environment variables in expandable string
        /// values.
        /// </summary>
        internal override Object GetSrcValue(String value)
        {
            RegistryKey CURegKey = Registry.CurrentUser;
            RegistryKey regSubKey = CURegKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName));
            if (regSubKey == null)
                return null;
            Object srcValue = regSubKey.GetValue(value);
            regSubKey.Close();
            return srcValue;
        }

        internal override StringCollection GetSrcSubKeyNames()
        {
            RegistryKey CURegKey = Registry.CurrentUser;
            RegistryKey regSubKey = CURegKey.OpenSubKey(Migrator.StripWOWFromCURegKey(NodeName));
            // As with value names, null means the node is missing while an empty collection means
            // it has no subkeys.
            if (regSubKey == null)
                return null;
            String[] szSubKeyNames = regSubKey.GetSubKeyNames();
            regSubKey.Close();
            StringCollection szSubkeyNameCol = new StringCollection();
            szSubkeyNameCol.AddRange(szSubKeyNames);
            return szSubkeyNameCol;
        }

    }
}
