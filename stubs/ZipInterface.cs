// Stand-in for the host product's zip interface. ProductInfo only holds a field of this type and
// calls none of its members, so the type is empty.
namespace Autodesk.AutoCAD.AcZipInterface
{
    public class ZipInterface
    {
    }
}
