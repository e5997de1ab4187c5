// Namespaces imported by LorroRio's BillOfMaterials.cs; no type from them is used. A namespace
// reaches another assembly only through a type declared in it, hence one internal class in each.
namespace QuaraVel.Infrastructure.DataSet.Generated.Query
{
    internal static class NamespaceMarker
    {
    }
}

namespace QuaraVel.Infrastructure.DataSet.RelComps
{
    internal static class NamespaceMarker
    {
    }
}
