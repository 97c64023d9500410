// Namespaces that the look-around and navigation widgets import although nothing they use lives in them. Each
// holds one empty marker, so that the using directives resolve.
namespace Dramevio.DataProviders
{
    internal static class NamespaceMarker { }
}

namespace UI
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.EventSystems
{
    internal static class NamespaceMarker { }
}
