// Namespaces that files of the program import although nothing of this fragment lives in them. Each holds one
// empty marker, so that the using directives resolve.
namespace Dramevio.Social
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.Logging
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.Saving
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.Localization.Features
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.Localization.Model
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.enums
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.PlatformUtils
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.StringExtentions
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.Requests.States
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.Db
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Hospitality.Common.Responses
{
    internal static class NamespaceMarker { }
}
