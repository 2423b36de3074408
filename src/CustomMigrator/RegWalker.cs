/*
 * Copies a registry subtree under HKLM or HKCU to another key in the same hive, asking a
 * caller-supplied validator whether to migrate, copy or skip each value and subkey. Walk opens the
 * source, optionally clears the destination, creates it and hands both to MigrateNode, which
 * writes one key's values and then recurses into each subkey. Walk stores the source key's full
 * name length in a field that MigrateNode uses to make paths relative, so MigrateNode depends on
 * Walk having set it first.
 */
using System;
using Microsoft.Win32;

namespace CustomMigrator
{
    public class RegWalker
    {
        #region Members
        private RegistryKey m_oSourceNode;
        private int m_nSourceNameLen;

        /// <summary>
        /// Passed unchanged to every validator call; the walker itself never opens these paths.
        /// </summary>
        private string m_SrcRootNode;
        private string m_DestRootNode;
        #endregion

        #region Enums
        public enum RegTree
        {
            HKLM,
            HKCU
        }

        public enum RegEntryAction
        {
            Migrate,
            Copy,
            Ignore
        }
        #endregion

        #region Interface
        /// <summary>
        /// Called for each value and subkey while migration is on. Returning Ignore skips the item,
        /// and for a subkey it skips the whole subtree.
        /// </summary>
        public delegate RegEntryAction ValidateRegEntry(RegEntry oRegEntry, string SrcRootKey, string DestRootKey, object Caller );
        #endregion

        #region Construction
        public RegWalker(string SrcRootNode, string DestRootNode)
        {
            m_SrcRootNode = SrcRootNode;
            m_DestRootNode = DestRootNode;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false without touching the destination when the source key cannot be opened.
        /// Otherwise it returns true after the tree is written. The source is opened read-only, and
        /// the destination is created or opened for writing in the same hive.
        /// </summary>
        public bool Walk(RegTree eRegTree, string sSrcRelease, string sSourceNode, string sDestNode, ValidateRegEntry oRegEntryValidator, bool bDeleteDestNode, bool bDeletSubKeyFirst, object Caller )
        {
            RegistryKey oBaseKey;

            if (eRegTree == RegTree.HKLM)
                oBaseKey = Registry.LocalMachine;
            else
                oBaseKey = Registry.CurrentUser;


            m_oSourceNode = oBaseKey.OpenSubKey(sSourceNode);
            if (m_oSourceNode == null)
                return false;

            m_nSourceNameLen = m_oSourceNode.Name.Length;

            // The existence check comes first because DeleteSubKeyTree throws when the key is
            // absent.
            if (bDeleteDestNode)
            {
                RegistryKey oOldNode = oBaseKey.OpenSubKey(sDestNode);
                if (oOldNode != null)
                {
                    oOldNode.Close();
                    oBaseKey.DeleteSubKeyTree(sDestNode);
                }
            }

            RegistryKey oDestNode = oBaseKey.CreateSubKey(sDestNode);
            // Passing true means the validator is consulted from the top level down.
            MigrateNode(m_oSourceNode, sSrcRelease, oDestNode, oRegEntryValidator, Caller, true, bDeletSubKeyFirst);
            oDestNode.Close();
            m_oSourceNode.Close();

            return true;
        }
        private void MigrateNode(RegistryKey oSrcNode, string sSrcRelease, RegistryKey oDestParentNode, ValidateRegEntry oRegEntryValidator, object Caller, bool bMigrate, bool bDeleteSubKeyFirst )
        {
            RegEntry oRegEntry;
            RegEntryAction eRegEntryAction;
            RegistryKey oDestNode;
            string[] valueNames;
            string sValueName;

            valueNames = oSrcNode.GetValueNames();
            foreach (string valueName in valueNames)
            {
                sValueName = oSrcNode.Name + "\\" + valueName;
                // Strips the source key's full name and the backslash after it. Example: if source
                // HKEY_CURRENT_USER\Software\A has name length L, value X in its subkey B gives
                // HKEY_CURRENT_USER\Software\A\B\X, and removing L+1 characters leaves B\X.
                sValueName = sValueName.Remove(0, m_nSourceNameLen + 1);
                oRegEntry = new RegEntry(sSrcRelease, sValueName, oSrcNode.GetValue( valueName ));
                // Below a key returned as Copy, every value is copied without asking the validator.
                if (bMigrate)
                    eRegEntryAction = oRegEntryValidator(oRegEntry, m_SrcRootNode, m_DestRootNode, Caller);
                else
                    eRegEntryAction = RegEntryAction.Copy;

                if (eRegEntryAction == RegEntryAction.Ignore)
                    continue;

                switch (oRegEntry.eValType)
                {
                    case RegEntry.ValType.String:
                        oDestParentNode.SetValue( valueName, oRegEntry.sStringVal );
                        break;
                    case RegEntry.ValType.DWord:
                        oDestParentNode.SetValue( valueName, oRegEntry.nDWordVal );
                        break;
                    case RegEntry.ValType.Binary:
                        oDestParentNode.SetValue( valueName, oRegEntry.aArrayVal );
                        break;
                    // Unknown values trigger Debugger.Break, and nothing is written for them.
                    default:
                        System.Diagnostics.Debugger.Break();
                        break;
                }
            }

            valueNames = oSrcNode.GetSubKeyNames();
            for (int i = 0; i < oSrcNode.SubKeyCount; i++)
            {
                sValueName = oSrcNode.Name + "\\" + valueNames[i];
                sValueName = sValueName.Remove(0, m_nSourceNameLen + 1);

                // This default is used when the validator is not asked. It has no effect then,
                // since bMigrate is already false for the recursive call.
                eRegEntryAction = RegEntryAction.Migrate;
                oRegEntry = new RegEntry(sValueName);
                if (bMigrate)
                    eRegEntryAction = oRegEntryValidator(oRegEntry, m_SrcRootNode, m_DestRootNode, Caller );

                if (eRegEntryAction == RegEntryAction.Ignore)
                    continue;

                // Deleting the existing destination subkey first drops values and children left
                // from an earlier run. Without it, source values overwrite same-named ones and
                // everything else in the destination stays.
                if (bDeleteSubKeyFirst)
                {
                    RegistryKey oOldNode = oDestParentNode.OpenSubKey( valueNames[i] );
                    if (oOldNode != null)
                    {
                        oOldNode.Close();
                        oDestParentNode.DeleteSubKeyTree(valueNames[i]);
                    }
                }
                oDestNode = oDestParentNode.CreateSubKey( valueNames[i] );

                // A Copy decision passes false down, so everything below a copied key is copied
                // and the validator is not asked again.
                RegistryKey oSrcSubNode = oSrcNode.OpenSubKey(valueNames[i]);
                MigrateNode(oSrcSubNode, sSrcRelease, oDestNode, oRegEntryValidator, Caller, bMigrate && eRegEntryAction == RegEntryAction.Migrate , bDeleteSubKeyFirst );
                oSrcSubNode.Close();
                oDestNode.Close();
            }
        }
        #endregion
    }
}
