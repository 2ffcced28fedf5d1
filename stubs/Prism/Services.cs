// Stand-in for the Prism.Services namespaces (Prism.Services, Prism.Services.Dialogs, and
// Prism.Services.Popups, which real Prism does not have): the app imports them and uses nothing in
// them, so each holds only an internal marker, which makes the namespace exist.
namespace Prism.Services
{
    internal static class NamespaceMarker { }
}

namespace Prism.Services.Dialogs
{
    internal static class NamespaceMarker { }
}

namespace Prism.Services.Popups
{
    internal static class NamespaceMarker { }
}
