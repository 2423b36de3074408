/*
 * Finds earlier installed releases of the same product whose settings can be migrated, and reads
 * per-release folders, profiles and migration flags from the registry. GetInstalledAppList parses
 * the destination's key path into m_destProdInfo, then scans the native and Wow6432Node vendor
 * hives through populateArrayList, which reads that field, so that call must come first. A
 * candidate release must be older than the destination but not below MinProductVersion, must have
 * a key under HKEY_CURRENT_USER, and must match the destination's product id, release tag and
 * language tag. The static helpers take a key path relative to HKEY_LOCAL_MACHINE and strip
 * Wow6432Node from it whenever they read HKEY_CURRENT_USER.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Reflection;
using System.Globalization;
 
 
namespace Autodesk.AutoCAD.CustomMigrator
{
    ////Business Layer Class of Migration 
    //*Migration Logic based on Client. Can be Extends further....
    public class Migrator
    {
        /// <summary>
        /// Set only by GetInstalledAppList; destProductInfo returns null until then, and
        /// populateArrayList dereferences it.
        /// </summary>
        private ProductInfo m_destProdInfo;
        public static bool m_bErrors;
        /// <summary>
        /// Static and overwritten by every constructor call, so all instances share the logger
        /// passed to the most recently built Migrator.
        /// </summary>
        public static ILogXML logger;
         
        /// <summary>
        /// Lower bounds on a source release number; populateArrayList lowers both to 6.0 and 10.0
        /// for an LT destination, and the change stays on this instance for later scans.
        /// </summary>
        public double MinProductVersion = 14.1;
        public double MinCUIVersion = 16.2;
        public Migrator(ILogXML mainFormLogger)
        {
            logger = mainFormLogger;
        }
        /// <summary>
        /// Gets the product info for the destination product
        /// This is the path that the user has started this EXE from.
        /// It is the product that we are migrating our settings into...
        /// </summary>
        /// <returns></returns>
        public ProductInfo destProductInfo()
        {
            return m_destProdInfo;
        }
        /// <summary>
        /// Fills prodInfo from a key path and returns false instead of throwing when the path
        /// cannot be parsed. Product and version come from fixed positions after the vendor
        /// segment, shifted by one when the second segment is Wow6432Node.
        /// </summary>
        public static bool getProductInfoFromRegistryString(string productReg, ProductInfo prodInfo)
        {
            //Deal with Registry entry that follows this structure:
            //HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\AutoCAD\R16.2\ACAD-2002: 409
            //Deal with Registry entry that follows this structure:
            //HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Autodesk\AutoCAD\R16.2\ACAD-2002: 409
            string[] sArray;
            bool b64BitVersionAvailable = false;

            try
            {
                // Splits into at most six pieces. Example:
                // SOFTWARE\Autodesk\AutoCAD\R16.2\ACAD-2002:409 gives five, with AutoCAD at 2,
                // R16.2 at 3 and ACAD-2002:409 at 4.
                sArray = productReg.Split(new char[] { '\\' }, 6);

                // Look to see if HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node is a key in the registry.
                if (String.Compare(sArray[1],"Wow6432Node",true,CultureInfo.InvariantCulture) == 0)
                    b64BitVersionAvailable = true;

                prodInfo.m_product = b64BitVersionAvailable ? sArray[3] : sArray[2];
                prodInfo.m_version = b64BitVersionAvailable ? sArray[4] : sArray[3];

                string sTmp = b64BitVersionAvailable ? sArray[4] : sArray[3]; //"R16.2"
                // Drops the leading letter and parses with the invariant culture, so R16.2 reads
                // as 16.2 on any locale; text that is not a number throws FormatException and
                // yields false.
                prodInfo.m_dVersion = Convert.ToDouble(sTmp.Remove(0, 1),System.Globalization.CultureInfo.InvariantCulture);

                // Release and language fields are filled only for a key exactly one level below
                // the version. A version-level key such as SOFTWARE\Autodesk\AutoCAD\R16.2 still
                // returns true with only product and version set, which the version loop in
                // populateArrayList relies on.
                if ((!b64BitVersionAvailable && sArray.GetLength(0) == 5) || (b64BitVersionAvailable && sArray.GetLength(0) == 6))
                {
                    string sKey = b64BitVersionAvailable ? sArray[5] : sArray[4];
                    // A dash and a colon must both be present, dash first; ACAD-2002:409 gives
                    // dash 4 and colon 9, so the id is ACAD and the release is 2002.
                    int iDash = sKey.IndexOf('-');
                    int iColon = sKey.IndexOf(':');
                    //We should expect it to follow the general pattern of:
                    //ACAD-2002:409
                    if (iDash == -1 || iColon == -1 || iDash > iColon)
                    {
                        return false;
                    }
                    
                    prodInfo.m_productId = sKey.Substring(0, iDash).ToUpper();
                    string sRelease = sKey.Substring(iDash + 1, iColon - iDash - 1);
                    // The tag is the last two release digits: 2002 gives 02, while a release
                    // shorter than four characters such as 15 gives 0 plus its last digit, 05.
                    if (sRelease.Length < 4)
                    {
                        prodInfo.m_productTag = "0" + sRelease[sRelease.Length - 1];
                    }
                    else
                    {
                        prodInfo.m_productTag = sRelease.Substring(sRelease.Length - 2);
                    }
                    // Reads ProductName from HKEY_LOCAL_MACHINE; an empty string when the key or
                    // value is missing.
                    prodInfo.m_productName = GetProductName(productReg);
                    prodInfo.m_languageTag = sKey.Substring(iColon + 1);
                    prodInfo.m_regRootKey = productReg;
                }
            }
            catch (System.ArgumentException)
            {
            	return false;
            }
            catch (System.IndexOutOfRangeException)
            {
            	return false;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
            catch (System.FormatException)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the destination key cannot be parsed; otherwise the list, possibly
        /// empty, of ProductInfo entries found by both scans.
        /// </summary>
        public ArrayList GetInstalledAppList(string DestRootKeyName)
        {
            
                /////Create his method to return all installed Products which are the source to this Current Executabel
                ArrayList installedApps = new ArrayList();
                // Must be set before populateArrayList runs, since every filter there compares
                // against it.
                m_destProdInfo = new ProductInfo();
                if (!getProductInfoFromRegistryString(DestRootKeyName, m_destProdInfo))
                {                
                    return null;
                }
                /// we only populate the Array List from the listed locations
                string[] rootRegKeys = StripWOWFromCURegKey(DestRootKeyName).Split( new Char[] {'\\'}, 5);
                /// Here we have all the possible locations for the installs hard coded in
                /// Once they begin to fix this so that 32 bit locations are not hard coded this area
                /// must be changes.
                string srcRootKey = rootRegKeys[0] + "\\" + rootRegKeys[1] + "\\" + m_destProdInfo.m_product;                
                // Wow6432Node was stripped before the split, so pieces 0 and 1 are SOFTWARE and
                // the vendor even for a 64-bit destination key; this first scan covers the native
                // hive, e.g. SOFTWARE\Autodesk\AutoCAD.
                populateArrayList(installedApps, srcRootKey);

                // Second scan of the same vendor path under Wow6432Node; both scans append to one
                // list without checking for repeats, so a release registered in both hives can
                // appear twice.
                srcRootKey = rootRegKeys[0] + "\\Wow6432Node\\" + rootRegKeys[1] + "\\" + m_destProdInfo.m_product;

                populateArrayList(installedApps, srcRootKey);

                return installedApps;
            
        }
        /// <summary>
        /// Appends to installedApps every release under srcRootKey that passes the version,
        /// per-user, product, tag, language and product-name filters; returns without change when
        /// srcRootKey does not exist.
        /// </summary>
        public void populateArrayList(ArrayList installedApps, string srcRootKey)
        {
            /// lets populate it ...
            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey hkcu;
            RegistryKey rKeyACADLocations;
            RegistryKey rKeyLocaleIds;
            RegistryKey subKey;
             
            rKeyLocaleIds = hklm.OpenSubKey(srcRootKey);
            if (rKeyLocaleIds == null)
            {
                return;
            }
			// Applied before any version is compared, so LT releases are checked against the lower
			// LT bounds.
			if(m_destProdInfo.isLT)
			{
				MinProductVersion = 6.0;
				MinCUIVersion = 10.0;
			}
            string[] aSubKeys = rKeyLocaleIds.GetSubKeyNames();
            ///Loop through all the Subkeys to get the ACAD paths             
            /// Loop set1 - Goes through all the different version of AutoCAD
            foreach (string sVersion in aSubKeys)
            {
                ProductInfo prodInfo = new ProductInfo();
                // A version-level path parses with only product and version set, which is all the
                // version comparison below needs.
                if (getProductInfoFromRegistryString(srcRootKey + "\\" + sVersion, prodInfo))
                {
                    /// Here we have the closest match to the Current Executable that we are running
                     //Select the higher products that can be migrated...
                    /// Lt doesnt count by its version number- with R16 it told me it is 7.1. So it needed to be excluded.
                    if (prodInfo.m_dVersion < m_destProdInfo.m_dVersion && prodInfo.m_dVersion >= MinProductVersion)
                    {                        
                        // Only releases that have a per-user key are kept; the HKEY_CURRENT_USER
                        // path never contains Wow6432Node, hence the strip.
                        if ((hkcu = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(srcRootKey) + "\\" + sVersion)) != null)
                        {
                            
                            hkcu.Close(); //dispose man 
                            //Find the corresponding Locale...
                            rKeyACADLocations = hklm.OpenSubKey(srcRootKey + "\\" + sVersion);
                            if (rKeyACADLocations != null)
                            {
                                /// Here we have the appropriate Registry Hive based for one version of ACAD
                                /// We need to look through this key something like 409 (English)

                                //Obtain the "Subkeys" that represent the product *AND* language ids 
                                string[] aSubKeys2 = rKeyACADLocations.GetSubKeyNames();
                                string langABBR = "";

                                // Each subkey here names a product and language, e.g.
                                // ACAD-2002:409.
                                foreach (string sSubKey in aSubKeys2)
                                {
                                    ProductInfo prodInfo2 = new ProductInfo();
                                    int i;
                                    int j;

                                    i = sSubKey.IndexOf('-');
                                    j = sSubKey.IndexOf(':');
                                    // Cheap pre-check for a dash before a colon, so other subkeys
                                    // are skipped without parsing.
                                    if (i >= 0 && j >= i)
                                    {
                                        if (getProductInfoFromRegistryString(srcRootKey + "\\" + sVersion + "\\" + sSubKey, prodInfo2))
                                        {
                                            bool bSameLanguage = false;
                                            // Holds the release tag (e.g. 02), not a language
                                            // abbreviation.
                                            langABBR = prodInfo2.m_productTag;
                                            bSameLanguage = prodInfo2.m_languageTag.Equals(m_destProdInfo.m_languageTag);
                                            // Product id, release tag and language tag must all
                                            // match the destination for the release to be listed.
                                            if (m_destProdInfo.idEquals(prodInfo2.m_productId) && (langABBR.Equals(m_destProdInfo.m_productTag)))
                                            {                                                
                                                /// only an earlier release of the same product with the same language id is listed.
                                                if (bSameLanguage)
                                                {                                                   
                                                    subKey = hklm.OpenSubKey(prodInfo2.m_regRootKey);
                                                    if (subKey != null)
                                                    {
                                                        // The Language value supplies the display suffix,
                                                        // with LangAbbrev as fallback; with neither, the
                                                        // display name is the product name alone.
                                                        string lang = GetSafeRegString(subKey, "Language");
                                                        if (lang == null) lang = GetSafeRegString(subKey, "LangAbbrev");
                                                        subKey.Close();

                                                        /// Products without a ProductName entry are not listed.
                                                        if (prodInfo2.m_productName != null && prodInfo2.m_productName.Trim().Length != 0)
                                                        {
                                                            if (lang != null)
                                                            {
                                                                // Example: ProductName AutoCAD 2002 and Language
                                                                // English give AutoCAD 2002 - English.
                                                                prodInfo2.m_displayName = prodInfo2.m_productName + " - " + lang;
                                                            }
                                                            else
                                                            {
                                                                prodInfo2.m_displayName = prodInfo2.m_productName;
                                                            }
                                                            installedApps.Add(prodInfo2);                                            
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                rKeyACADLocations.Close();
                            }
                        }
                    }
                }
            }
            rKeyLocaleIds.Close();
        }
        /// <summary>
        /// Returns null for a null key or a missing value, otherwise the value's ToString text.
        /// </summary>
        public static string GetSafeRegString(RegistryKey regKey, string sRegVal)
        {
            Object regVal = null;
            string sVal = null;

            if (regKey == null)
            {                
                return sVal;
            }

            regVal = regKey.GetValue(sRegVal);

            if (regVal != null)
            {
                sVal = regVal.ToString();
            }
            return sVal;
        }
        /// <summary>
        /// Removes the first Wow6432Node and the separator after it, so
        /// SOFTWARE\Wow6432Node\Autodesk\AutoCAD becomes SOFTWARE\Autodesk\AutoCAD; other paths are
        /// returned unchanged.
        /// </summary>
        public static string StripWOWFromCURegKey(string RootRegKey)
        {
            string outKey = RootRegKey;
            int ind = outKey.IndexOf("Wow6432Node");

            if (ind != -1)
                outKey = outKey.Remove(ind, 12);   // 12 is the length of the string "Wow6432Node\\"

            return outKey;
        }
        public static string GetProductName(string RootRegKey)
        {
            RegistryKey regACAD = Registry.LocalMachine.OpenSubKey(RootRegKey);
            String productName = null;
            
            if (regACAD != null)
            {
                productName = GetSafeRegString(regACAD, "ProductName");                
                regACAD.Close();
            }
            
            if (productName == null)
                productName = "";

            return productName;
        }
         
        public static string GetDefaultProfile(string RootRegKey)
        {
            // The unnamed default value of the Profiles key holds the current profile name; an
            // empty string when the key or value is missing.
            RegistryKey regProfiles = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey) + "\\Profiles");
            if (regProfiles == null)
                return "";
            Object oVal = regProfiles.GetValue("");
            regProfiles.Close();
            return oVal == null ? "" : oVal.ToString();
        }
         
        /// <summary>
        /// Expects the key to exist. ACADLocation is tried before Location; a trailing backslash is
        /// added so callers can append a file name, and null means neither value is set.
        /// </summary>
        public static string GetAppInstallDir(string RootRegKey)
        {       
            RegistryKey regACAD = Registry.LocalMachine.OpenSubKey(RootRegKey);
            Object oVal = regACAD.GetValue("ACADLocation");
            if (oVal == null)
            {
                oVal = regACAD.GetValue("Location");                
            }
            regACAD.Close();

            if (oVal == null)
            {
                return null;
            }
            else
            {
               String sVal = oVal.ToString();
               if (!sVal.EndsWith("\\")) sVal += "\\";
               return sVal;
            }
        }
        public static string GetRoamableRootFolder(string RootRegKey)
        {

            RegistryKey regACAD = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey));
            // Expects the per-user key to exist; with no RoamableRootFolder value it falls back to
            // the install folder, which can be null.
            Object oVal = regACAD.GetValue("RoamableRootFolder");
            regACAD.Close();
            if (oVal == null)
            {

                return GetAppInstallDir(RootRegKey);
            }
            else
            {
                string sVal = oVal.ToString();
                
                if (!sVal.EndsWith("\\")) sVal += "\\";
                return sVal;
            }
        }

        public static string GetAllUsersFolder(string RootRegKey)
        {
            string allUsersFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string sVal = GetRoamableRootFolder(RootRegKey);
            int len = allUsersFolder.LastIndexOf("\\") + 1;
            string tgtS = allUsersFolder.Substring(len);

            if (sVal.IndexOf(tgtS) < 0 )
            {
                return sVal;
            }
            else
            {
                allUsersFolder = allUsersFolder.Substring(0, len) + sVal.Substring(sVal.IndexOf(tgtS));
                return allUsersFolder;
            }

        }

        /// <summary>
        /// Same lookup as GetRoamableRootFolder but for LocalRootFolder, returning null instead of
        /// falling back.
        /// </summary>
        public static string GetLocalRootFolder(string RootRegKey)
        {

            RegistryKey regACAD = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey));
            Object oVal = regACAD.GetValue("LocalRootFolder");
            regACAD.Close();
            if (oVal == null)
            {

                return null;
            }
            else
            {
                string sVal = oVal.ToString();
                if (!sVal.EndsWith("\\")) sVal += "\\";
                return sVal;
            }
        }

        public static bool HasMigrated(string RootRegKey)
        {
            RegistryKey regACAD = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey));
            if (regACAD == null) return false ;
            Object oVal = regACAD.GetValue("AutoMigrate");
            regACAD.Close();
            // A missing AutoMigrate value, 1 or 2 all mean not migrated, and any other value means
            // migrated; the int cast needs a DWORD value, since unboxing another type throws
            // InvalidCastException.
            if (oVal == null || (int)oVal == 1 || (int)oVal == 2)
            {
                return false;
            }
            return true;
        }
        public static void SetHasMigrated(string RootRegKey, int iValue)
        {
            // Opens the per-user key for writing and stores iValue as a DWORD, which HasMigrated
            // later reads back.
            RegistryKey regACAD = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey), true);

            regACAD.SetValue("AutoMigrate", iValue);
            regACAD.Close();            
        }
         
        /// <summary>
        /// Returns the profile subkey names, or null when the Profiles key is missing.
        /// </summary>
        public static string[] GetProfiles(string RootRegKey)
        {
            RegistryKey regProfiles = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(RootRegKey) + "\\Profiles");
            if (regProfiles == null)
            {
                return null;
            }
            string[] sSubKeys = regProfiles.GetSubKeyNames();
              
            regProfiles.Close();
            return sSubKeys;
        }

        /// <summary>
        /// Returns FileName itself if it exists as given. Otherwise it searches the profile's
        /// General key, reading the ACAD value or, when isACAD is false, the Support value, and
        /// returns the first existing folder\FileName path or null.
        /// </summary>
        public static string FindFirstProfileSupportFile(Boolean isACAD, string FileName, string profileRegKey)
        {
            string sACADKey = "";
            try
            {
                if (System.IO.File.Exists(FileName)) 
                    return FileName;
                
                sACADKey = "ACAD";

                if (!isACAD)
                    sACADKey = "Support";
                
                RegistryKey regProfilesAcad = Registry.CurrentUser.OpenSubKey(StripWOWFromCURegKey(profileRegKey) + "\\General");
                if (regProfilesAcad == null) 
                    return null;
               
                object val = regProfilesAcad.GetValue(sACADKey);
                regProfilesAcad.Close();

                if (val == null)
                    return null;

                string sTmp = val.ToString();
                 
                // A semicolon-separated search path split into at most 100 entries. Example:
                // C:\a;;C:\b checks C:\a\FileName, skips the empty entry, then checks
                // C:\b\FileName.
                string[] info = sTmp.Split(new char[] { ';' }, 100);

                foreach (string sInfo in info)
                {
                    if (sInfo.Length != 0)
                    {
                        string sInfoTmp = sInfo + "\\" + FileName;

                        if (System.IO.File.Exists(sInfoTmp))
                            return sInfoTmp; ;
                    }
                }
            }
            catch (NotSupportedException)
            {                
                return null;
            }
            return null;
        }

        public static string FindFirstDefaultSupportFile(Boolean isACAD, string FileName, string RootRegKey)
        {
            string sTmp = GetDefaultProfile(RootRegKey);
            // Builds the default profile's key, e.g. RootRegKey\Profiles\<profile name>\, for the
            // profile search.
            string profileRegKey = RootRegKey + "\\Profiles\\" + sTmp + "\\";
            return FindFirstProfileSupportFile(isACAD, FileName, profileRegKey);
        }
        public static string FindDefaultSupportFileDir(Boolean isACAD, string FileName, string RootRegKey)
        {
            string sTmp = GetDefaultProfile(RootRegKey);
            string profileRegKey = RootRegKey + "\\Profiles\\" + sTmp + "\\";
            sTmp = Migrator.FindFirstProfileSupportFile(isACAD, FileName, profileRegKey);
            if (sTmp != null)
               return  Path.GetDirectoryName(sTmp);
            
            // When no support folder holds the file, the roaming root's Support folder is the
            // default, e.g. C:\roam\ gives C:\roam\Support.
            return Migrator.GetRoamableRootFolder(RootRegKey) + "Support";            
        }
        public static String GetEnumDescription(Type type, Enum value)
        {
            return GetEnumDescription(type, value.ToString());
        }
        /// <summary>
        /// Expects name to be a field of type. A DescriptionAttribute's text is used as a key
        /// passed to ValraTroResources.GetString; without the attribute the field name itself is
        /// returned.
        /// </summary>
        public static String GetEnumDescription(Type type, string name)
        {
            FieldInfo fi = type.GetField(name);            
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
                return new ValraTroResources().GetString(attributes[0].Description);
            else
                return name;
        }
    }
}
