// Namespaces that files of the program import although nothing of this fragment lives in them. Each holds one
// empty marker, so that the using directives resolve.
namespace Dramevio.Social
{
    /// <summary>
    /// Internal and empty, so it adds no public type to the assembly. The shared name
    /// NamespaceMarker clashes nowhere because each copy sits in its own namespace.
    /// </summary>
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
    /// <summary>
    /// Namespace names are case-sensitive and must match the using directives exactly as spelled
    /// here, for example Core.enums and StringExtentions.
    /// </summary>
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

namespace Dramevio.Core.AppStrings
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Hospitality.Lessons.Modules
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Hospitality.Lessons.Resources
{
    internal static class NamespaceMarker { }
}

namespace HKData
{
    internal static class NamespaceMarker { }
}

namespace SystemShared
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.DI
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Core.DI.Resolving
{
    internal static class NamespaceMarker { }
}

namespace SystemUI
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.IOC
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Common.Media
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Configs
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Configs.Global
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Content.Core
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.Content.Video
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.UI.Popups
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.UI.Popups.ShareAppWithFriend
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.UI.Screens
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.UI.SceneController
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.ViewControllers.ListViewController.Controllers
{
    internal static class NamespaceMarker { }
}

namespace Dramevio.ViewControllers.ListViewController.ViewModels
{
    internal static class NamespaceMarker { }
}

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
