// Namespaces that the minigame and look-around widget files import although nothing they use lives in them.
// Each holds one empty marker, so that the using directives resolve.
namespace Dramevio.DataProviders
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Hospitality.Boundaries
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Tutorial
{
    internal static class NamespaceMarker { }
}

namespace UI.Scenes
{
    internal static class NamespaceMarker { }
}
