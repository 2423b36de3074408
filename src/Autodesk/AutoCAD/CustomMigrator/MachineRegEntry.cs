/*
 * Keeps registry nodes in the RegNodes list of its ProductInfo's dataFile instead of the registry,
 * so _prodInfo.dataFile must be set before any method runs. As a destination,
 * CreateDestinationEntry puts the node into the list, WriteDestinationValue stores the current
 * value by name, and CopyFiles asks a MigrateRegEntry for the same node of the source release
 * which files the value names and records them with the value. As a source, ValidateSource,
 * GetSrcValueNames, GetSrcValue and GetSrcSubKeyNames answer from the node list.
 */
using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Registry entry kept in the data file of its ProductInfo instead of the registry: as a
    /// destination it records the node, its values and the files they refer to; as a source it
    /// answers from the nodes read back from that file.
    /// </summary>
    public class MachineRegEntry : RegEntry
    {
        /// <summary>
        /// Each name appears at most once, because WriteDestinationValue updates an existing pair
        /// instead of adding another; lookups ignore case.
        /// </summary>
        private RegValuePairCollection _values = new RegValuePairCollection();

        public RegValuePairCollection Values
        {
            get { return _values; }
        }

        public MachineRegEntry() { }

        public MachineRegEntry(String nodeName, ProductInfo prodInfo)
            : base(nodeName, prodInfo) { }

        internal override bool CreateDestinationEntry()
        {
            // Removing the old node first keeps one node per name, so migrating the same node
            // twice leaves only the latest.
            RegEntry oldEntry = _prodInfo.GetRegEntryFromFile(NodeName);
            if (oldEntry != null)
            {
                _prodInfo.dataFile.RegNodes.Remove(oldEntry);
            }
            // The list holds this instance, so values written later through WriteDestinationValue
            // appear in the data file with no further add.
            _prodInfo.dataFile.RegNodes.Add(this);
            return true;
        }

        internal override void DeleteDestinationEntry()
        {
            // Walks backward so RemoveAt never shifts an index still to be visited. The match
            // covers the node and its descendants: for "R\Profiles" it removes
            // "R\Profiles\Drafting" but keeps "R\ProfilesOld", because the prefix includes the
            // backslash.
            for (int i = _prodInfo.dataFile.RegNodes.Count - 1; i >= 0; i--)
            {
                string name = ((RegEntry)_prodInfo.dataFile.RegNodes[i]).NodeName;
                if (name != null && (name == NodeName || name.StartsWith(NodeName + "\\")))
                {
                    _prodInfo.dataFile.RegNodes.RemoveAt(i);
                }
            }
        }

        internal override bool ValidateSource()
        {
            return _prodInfo.GetRegEntryFromFile(NodeName) != null;
        }

        internal override bool WriteDestinationValue(ProfileMigrator Caller)
        {
            // A value written twice overwrites the same pair.
            RegValuePair pair = _values.FindWithName(currentValueName);
            if (pair == null)
            {
                pair = new RegValuePair();
                pair.Name = currentValueName;
                _values.Add(pair);
            }
            // Only String, DWord and Binary values are stored; any other type returns false.
            switch (CurrentValType)
            {
                case ValType.String:
                    pair.Value = StringVal;
                    break;
                case ValType.DWord:
                    pair.Value = DWordVal;
                    break;
                case ValType.Binary:
                    pair.Value = ArrayVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        internal override StringCollection GetFiles(string profileName)
        {
            StringCollection files = new StringCollection();
            // Returns only the files that CopyFiles has recorded with the current value; the
            // result is empty when there is no pair, never null.
            RegValuePair pair = _values.FindWithName(currentValueName);
            if (pair != null)
            {
                foreach (string file in pair.Files)
                {
                    files.Add(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Records with the current value the files that the same node and value of the source
        /// release refer to.
        /// </summary>
        internal override void CopyFiles(ProfileMigrator Caller, RegValuePair sourceValue, StringCollection sc)
        {
            RegValuePair pair = _values.FindWithName(currentValueName);
            // Maps the node to the source release by swapping root keys: with a destination root
            // of "A\R17" and a NodeName of "A\R17\Profiles\x", the tail "\Profiles\x" is appended
            // to a source root of "A\R16". NodeName must start with this release's root key.
            MigrateRegEntry srcEntry = new MigrateRegEntry(Caller.SrcProdInfo.m_regRootKey +
                NodeName.Substring(_prodInfo.m_regRootKey.Length), Caller.SrcProdInfo);
            // The current value must already have been written, because pair is read without a
            // null check.
            srcEntry.SetCurrentValue(currentValueName, pair.Value);
            foreach (string file in srcEntry.GetFiles(Caller.ProfileName))
            {
                pair.Files.Add(file);
            }
        }

        /// <summary>
        /// Names come back in the order the values were added.
        /// </summary>
        internal override StringCollection GetSrcValueNames()
        {
            StringCollection names = new StringCollection();
            foreach (RegValuePair pair in _values)
            {
                names.Add(pair.Name);
            }
            return names;
        }

        internal override object GetSrcValue(string value)
        {
            RegValuePair pair = _values.FindWithName(value);
            // Gives null both for a missing name and for a stored null value.
            return pair == null ? null : pair.Value;
        }

        internal override StringCollection GetSrcSubKeyNames()
        {
            StringCollection names = new StringCollection();
            foreach (RegEntry re in _prodInfo.dataFile.RegNodes)
            {
                // Lists direct children only: for "R\Profiles", "R\Profiles\Drafting" yields
                // "Drafting", but "R\Profiles\Drafting\General" has another backslash after the
                // prefix and is skipped. A child is listed only when it has its own node in the
                // list.
                if (re.NodeName != null && re.NodeName.StartsWith(NodeName + "\\") &&
                    re.NodeName.IndexOf('\\', NodeName.Length + 1) < 0)
                {
                    names.Add(re.NodeName.Substring(NodeName.Length + 1));
                }
            }
            return names;
        }
    }
}
