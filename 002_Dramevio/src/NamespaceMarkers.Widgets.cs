// Namespaces that the widget and system-UI files import although nothing they use lives in them. Each holds one
// empty marker, so that the using directives resolve. The singletons those files use are the global Singleton<T>
// and UnitySingleton<T>; the store and licence types live where all their callers see them.
namespace Dramevio.Common.Extensions
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.Singleton
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Quests
{
    internal static class NamespaceMarker { }
}

namespace Languages
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Stores
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Purchasing.DataModel
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.SalsaBridge
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.LoaderControl
{
    internal static class NamespaceMarker { }
}
