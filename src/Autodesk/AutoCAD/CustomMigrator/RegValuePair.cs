using System.Collections;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// One registry value kept in a data file: its name, its data (an int, string or byte[]) and
    /// the files that the value refers to.
    /// </summary>
    public class RegValuePair
    {
        public string Name;
        public object Value;
        private StringCollection _files = new StringCollection();

        public StringCollection Files
        {
            get { return _files; }
        }
    }

    /// <summary>
    /// The values of one registry node in a data file.
    /// </summary>
    public class RegValuePairCollection : CollectionBase
    {
        public RegValuePair this[int index]
        {
            get { return (RegValuePair)List[index]; }
        }

        public int Add(RegValuePair value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Returns null when no value has that name; names are compared ignoring case, as the
        /// registry does.
        /// </summary>
        public RegValuePair FindWithName(string name)
        {
            foreach (RegValuePair value in List)
            {
                if (string.Compare(value.Name, name, true,
                    System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return value;
                }
            }
            return null;
        }
    }
}
