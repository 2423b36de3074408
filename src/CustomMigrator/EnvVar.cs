using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using System.Globalization;

namespace CustomMigrator
{
	/// <summary>
	/// Holds variables and their expanded values.
	/// </summary>
	public class EnvVar
	{
		private StringDictionary m_EnvVars = new StringDictionary();
		private StringDictionary m_EnvVals = new StringDictionary();
		private StringDictionary m_RevVals = new StringDictionary();
		string[] m_Vals = null;

		public EnvVar()
		{
		}

		/// <summary>
		/// Any failed add is taken as an existing key; without overwrite the old value stays and is
		/// returned.
		/// </summary>
		public string Add(string sKey, string sValue, bool bOverwrite)
		{
			// Clearing the reverse map makes the next Encode rebuild it from the changed values.
			m_RevVals.Clear();
			try
			{
				m_EnvVars.Add(sKey, sValue);
				// The value is expanded with variables added earlier only, so add order decides
				// what gets substituted.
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

		public String GetVariable(string sKey)
		{
			return m_EnvVars[sKey];
		}

		public String GetValue(string sKey)
		{
			return m_EnvVals[sKey];
		}

		private static string ExpandingUsingDict(string sVal, StringDictionary Dict)
		{
			int j, i;

			// Find first token
			i = sVal.IndexOf("%");
			while (i != -1)
			{
				// Find last token
				if (i + 2 > sVal.Length)
					break;
				j = sVal.IndexOf("%", i+2);
				if (j == -1)
					break;

				// Key portion
				string sKey = sVal.Substring(i+1, j-i-1);
				string value = Dict[sKey];
				if (value == null || value.IndexOf("%" + sKey + "%", StringComparison.OrdinalIgnoreCase) >= 0)//substitute only if the dict has the var else start searching again from 
				{
					// Unknown names, and names whose value holds the name itself, are left as they
					// are and the search moves on one character, so "%A%B%" can still match "B".
					i = sVal.IndexOf("%", i + 1); // find next occurance
				}
				else
				{
					// Find key substrings in input string
					sVal = sVal.Replace("%" + sKey + "%", value);
					// Restarts from the start, so a value that itself holds a known "%name%" is
					// expanded again.
					i = sVal.IndexOf("%"); // find next occurance
				}
			}

			return sVal;
		}

		public string Expand(string sVal)
		{
			return ExpandingUsingDict(sVal, m_EnvVals);
		}

		public string Encode(string sValue)
		{
			int i = 0;

			// The cache is built once and reused until Add clears it.
			if (m_RevVals.Count == 0)
			{
				// Sorted by length, longest first
				m_RevVals = new StringDictionary();
				m_Vals = new string[m_EnvVals.Count];

				foreach (string sKey in m_EnvVals.Keys)
				{
					m_RevVals[m_EnvVals[sKey]] = sKey;
					m_Vals[i++] = m_EnvVals[sKey];
				}
				// Longest values are replaced first, so for "C:\A" and "C:\A\B" the longer one
				// wins on "C:\A\B\x".
				Array.Sort(m_Vals, new CompareStringByLen());
			}

			CompareInfo cmp = CompareInfo.GetCompareInfo(Thread.CurrentThread.CurrentUICulture.LCID) ;

			for (i = 0;i < m_Vals.Length; i++)
			{
				// Iterate until no key subtitution; an empty value matches nowhere
				int iCurrPos;
				int iStart = 0;
				// Matching ignores case under the current UI culture, and goes on after the name
				// just put in, so the name itself is not searched again.
				while (m_Vals[i].Length > 0 && (iCurrPos = cmp.IndexOf(sValue, m_Vals[i], iStart, CompareOptions.IgnoreCase)) >= 0)
				{
					// Find key substrings in input string
					sValue = sValue.Substring(0, iCurrPos) + "%" + m_RevVals[m_Vals[i]] + 
						"%" + sValue.Substring(iCurrPos + m_Vals[i].Length);
					iStart = iCurrPos + m_RevVals[m_Vals[i]].Length + 2;
				}
			}

			return sValue;
		}

		public override string ToString()
		{
			string sEnv = "";
			foreach (string sKey in m_EnvVars.Keys)
			{
				if (m_EnvVars[sKey] != m_EnvVals[sKey])
					sEnv = sEnv + sKey + " = " + m_EnvVars[sKey] + " = " + m_EnvVals[sKey] + '\n';
				else
					sEnv = sEnv + sKey + " = " + m_EnvVars[sKey] + '\n';
			}
			return sEnv;
		}

		private class CompareStringByLen : IComparer
		{
			public CompareStringByLen()
			{
			}

			public int Compare(object x, object y)
			{
				// Negative when y is shorter, which sorts longer strings first.
				return ((string)y).Length - ((string)x).Length;
			}
		}
	}
}
