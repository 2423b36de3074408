/*
 * Concrete FileMigrator that adds nothing and inherits all parsing, comparing and appending.
 */
namespace Autodesk.AutoCAD.CustomMigrator
{
    public class LINFileMigrator : FileMigrator
    {
    }
}
