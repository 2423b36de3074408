/*
 * Looks up strings in a named resource set of the entry assembly through one ResourceManager
 * created at construction.
 */
using System.Reflection;
using System.Resources;

namespace CustomMigrator
{
	internal class ValraTroResources
	{
		private ResourceManager m_RM = null;

		public ValraTroResources()
		{
			m_RM = new ResourceManager("ValraTro.MileTorResources", Assembly.GetEntryAssembly());
		}

		public string GetString(string sKey)
		{
			return m_RM.GetString(sKey);
		}
	}
}
