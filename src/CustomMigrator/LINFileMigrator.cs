using System.IO;
using System.Diagnostics;//Debug
using System.Text;//StringBuilder

namespace CustomMigrator
{
	/// <summary>
	/// This class stands for migrating a typical Linetypes File. It inherits the FileMigrator base class
	/// which offers most of the functions. Most of the technical stuff lies in the PopulateHashTable function
	/// </summary>
	public class LINFileMigrator : FileMigrator
	{
		/// <summary>
		/// All parsing and merging comes from the base class.
		/// </summary>
		public LINFileMigrator()
		{
		}
	}
}
