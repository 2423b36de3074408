namespace Autodesk.AutoCAD.CustomMigrator
{       
    /// <summary>
    /// Relies entirely on the base FileMigrator behaviour.
    /// </summary>
    public class PATFileMigrator : FileMigrator
    {
        /// <summary>
        /// Create a PATFIleMigrator object...
        /// </summary>
        public PATFileMigrator()
        {
        }



    }
}
