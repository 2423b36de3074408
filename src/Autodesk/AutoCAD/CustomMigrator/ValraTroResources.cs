/*
 * Reads localized strings from a named resource set in the entry assembly rather than in this
 * library; GetString passes the key straight to the ResourceManager.
 */
#region

using System.Resources;
using System.Reflection;

#endregion

namespace Autodesk.AutoCAD.CustomMigrator
{
    // Provides a strongly typed fascade over the 
    // resource manager. 
    internal class ValraTroResources
    {
        private ResourceManager m_RM;
        public ValraTroResources()
        {
            m_RM = new ResourceManager(
                "Autodesk.AutoCAD.ValraTro.AdMigLibResources",
                Assembly.GetEntryAssembly());
        }
        public string GetString(string sKey)
        {
            return m_RM.GetString(sKey);
        }
    }
}
