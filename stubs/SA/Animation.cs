// Stands in for Stan's Assets' common animation helpers (namespace SA.Common.Animation). The game imports the
// namespace in InspectItemsWidget and calls nothing from it, so the stand-in holds only a marker that makes the
// namespace exist.
namespace SA.Common.Animation
{
    internal static class NamespaceMarker { }
}
