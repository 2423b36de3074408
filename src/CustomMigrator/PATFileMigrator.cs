using System.Diagnostics;//Debug
using System.Text;//StringBuilder

namespace CustomMigrator
{
	/// <summary>
	/// This class stands for migrating a typical Patterns file. It inherits the FileMigrator base class
	/// which offers most of the functions. Most of the technical stuff lies in the PopulateHashTable function
	/// </summary>
	public class PATFileMigrator : FileMigrator
	{
		/// <summary>
		/// Uses the base class parsing and merging unchanged.
		/// </summary>
		public PATFileMigrator()
		{
		}
	}
}
