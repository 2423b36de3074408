/*
 * Keeps named variables with both their raw values and their %NAME% expansions, and converts
 * between the two forms. Add stores the raw text and expands it against the variables already
 * added, so a value can only refer to earlier variables. Expand turns names into values. Encode
 * does the reverse, using a cache that Add invalidates. IsProductFolder tests a path against the
 * expanded values.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public class EnvVar
    {
        /// <summary>
        /// StringDictionary keys are case-insensitive and come back lowercased from Keys, so
        /// GetKeys, ToString and the %name% text produced by Encode all use lowercase names.
        /// </summary>
        private StringDictionary m_EnvVars = new StringDictionary();
        private StringDictionary m_EnvVals = new StringDictionary();
        /// <summary>
        /// Reverse map from expanded value to variable name, built lazily by Encode; an empty map
        /// means it must be rebuilt.
        /// </summary>
        private StringDictionary m_RevVals = new StringDictionary();
        public EnvVar() {}

        /// <summary>
        /// Returns the stored expanded value for sKey, or null for null or empty input; when sKey
        /// already exists and bOverwrite is false, the old values stay and are returned.
        /// </summary>
        public string Add(string sKey, string sValue, bool bOverwrite)
        {
            if (sKey == null || sValue == null || sKey.Length < 1 ||
                sValue.Length < 1)
            {
                return null;
            }
            // Cleared before any change, even one that fails, so the next Encode rebuilds its
            // cache from current values.
            m_RevVals.Clear();
            try
            {
                m_EnvVars.Add(sKey, sValue);
                // Expand runs before this Add, so on a first add a reference to the key itself
                // stays as written; on the overwrite path below it expands to the previous value.
                m_EnvVals.Add(sKey, Expand(sValue));
            }
            catch 
            {
                if (bOverwrite)
                {
                    m_EnvVars[sKey] = sValue;
                    m_EnvVals[sKey] = Expand(sValue);
                }
            }
            return m_EnvVals[sKey];
        }

        public string GetVariable(string sKey)
        {
            return m_EnvVars[sKey];
        }

        public string GetValue(string sKey)
        {
            return m_EnvVals[sKey];
        }

        public System.Collections.ICollection GetKeys()
        {
            return m_EnvVals.Keys;
        }
        #region Expansion Methods
        /// <summary>
        /// Replaces each %NAME% whose name is in Dict and rescans from the start after each
        /// substitution, so values that contain references also expand; unknown names are left as
        /// written. Example: with root = C:\App\, "%root%\Support" becomes "C:\App\\Support", and
        /// the doubled backslash is then collapsed to give "C:\App\Support".
        /// </summary>
        private static string ExpandingUsingDict(string sVal,
            StringDictionary Dict)
        {
            if (sVal == null)
            {
                return null;
            }
            int nStart = sVal.IndexOf("%");
            while (nStart != -1 && nStart + 2 < sVal.Length)
            {
                // Searching from nStart+2 requires at least one character between the percent
                // signs, so "%%" is never read as a name.
                int nEnd = sVal.IndexOf("%", nStart+2);
                if (nEnd == -1)
                {
                    break;
                }
                string sVar = sVal.Substring(nStart+1,
                    nEnd-nStart-1);
                string sVarVal = Dict[sVar];
                if (sVarVal == null)
                {
                    // The closing percent of an unknown name is then tried as an opening one: in
                    // "%x%y%" with only y known, "%y%" is still replaced.
                    nStart = sVal.IndexOf("%", nStart+1);
                }
                else
                {
                    sVal = sVal.Replace("%" + sVar + "%", sVarVal);
                    nStart = sVal.IndexOf("%");
                    int nBackslashStart = -1;
                    if (sVal.Length > 2)
                    {
                        // Starting at index 2 leaves a leading pair of backslashes, as in a
                        // \\server path, untouched.
                        nBackslashStart = sVal.IndexOf("\\\\", 2);
                    }
                    while (nBackslashStart > -1)
                    {
                        sVal = sVal.Remove(nBackslashStart, 1);
                        nBackslashStart = sVal.IndexOf("\\\\", 2);
                    }
                }
            }
            return sVal;
        }

        public string Expand(string sVal)
        {
            return ExpandingUsingDict(sVal, m_EnvVals);
        }

        /// <summary>
        /// Replaces stored expanded values inside sValue with %name%, ignoring case under the
        /// current UI culture. Example: with root = C:\App and sup = C:\App\Support,
        /// "c:\app\support\a.lin" becomes "%sup%\a.lin", because longer values are tried first.
        /// </summary>
        public string Encode(string sValue)
        {
            int counter = 0;
            int Index;
            if (m_RevVals.Count == 0)
            {
                m_RevVals = new StringDictionary();
                m_Vals = new string[m_EnvVals.Count];
                foreach (string key in m_EnvVals.Keys)
                {
                    // When two variables share a value, the key enumerated last wins.
                    m_RevVals[m_EnvVals[key]] = key;
                    m_Vals[counter++] = m_EnvVals[key];
                }
                // Sorting longest first stops a shorter value that is a prefix of a longer one
                // from breaking the longer match.
                System.Array.Sort(m_Vals, new CompareStringByLen());
            }
            CompareInfo cmpInfo =
                CompareInfo.GetCompareInfo(Thread.CurrentThread.CurrentUICulture.LCID);
            for (counter = 0; counter < m_Vals.Length; counter++)
            	
            {
                while ((Index =
                    cmpInfo.IndexOf(sValue, m_Vals[counter], 0, 
                    CompareOptions.IgnoreCase)) >= 0)
                {
                    sValue = sValue.Substring(0, Index) + "%" +
                        m_RevVals[m_Vals[counter]] + "%" + 
                        sValue.Substring(Index + m_Vals[counter].Length);
                }
            }
            return sValue;
        }

        /// <summary>
        /// True when any expanded value occurs anywhere in path, ignoring case; a match in the
        /// middle of the path also counts.
        /// </summary>
        public bool IsProductFolder(string path)
        {
            foreach (string key in m_EnvVals.Keys)
            {
                if (path.IndexOf(m_EnvVals[key],
                    StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes one line per variable: "name = raw = expanded" when expansion changed the value,
        /// otherwise "name = raw".
        /// </summary>
        public override string ToString()
        {
            string sRet = "";
            foreach (string key in m_EnvVars.Keys)
            {
                if (m_EnvVars[key] != m_EnvVals[key])
                {
                    sRet += key + " = " + m_EnvVars[key] + " = " +
                        m_EnvVals[key] + '\n';
                }
                else
                {
                    sRet += key + " = " + m_EnvVars[key] + '\n';
                }
            }
            return sRet;
        }
        #endregion

        #region members

        private string[] m_Vals;

        /// <summary>
        /// Orders strings by descending length for Encode.
        /// </summary>
        private class CompareStringByLen : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return ((string)y).Length - ((string)x).Length;
            }
        }
        #endregion
    }
}
