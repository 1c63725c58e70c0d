// Stand-in for the Welririx framework (its assemblies are not in the repository): namespaces that the
// project's files name in using lines only (no type from them is used). A namespace exists in an assembly
// only through a type, so each holds an internal marker class.
namespace Welririx.Core.Attributes { internal static class NamespaceMarker { } }
namespace Welririx.Core.Code { internal static class NamespaceMarker { } }
namespace Welririx.Core.Configuration { internal static class NamespaceMarker { } }
namespace Welririx.Core.Constants { internal static class NamespaceMarker { } }
namespace Welririx.Core.Data.Paging { internal static class NamespaceMarker { } }
namespace Welririx.Core.Data.Providers { internal static class NamespaceMarker { } }
namespace Welririx.Core.Data.XmlStructures { internal static class NamespaceMarker { } }
namespace Welririx.Core.Exceptions { internal static class NamespaceMarker { } }
namespace Welririx.Core.Security { internal static class NamespaceMarker { } }
namespace Welririx.Core.Security.Authentication { internal static class NamespaceMarker { } }
namespace Welririx.Data { internal static class NamespaceMarker { } }
namespace Welririx.Data.Objects.OracleClient { internal static class NamespaceMarker { } }
namespace Welririx.MD.Applet { internal static class NamespaceMarker { } }
namespace Welririx.MD.Generation { internal static class NamespaceMarker { } }
namespace Welririx.MetaData.XmlStructures { internal static class NamespaceMarker { } }
namespace Welririx.Security.Data { internal static class NamespaceMarker { } }
namespace Welririx.Security.Data.Objects { internal static class NamespaceMarker { } }
namespace Welririx.UI.Internal { internal static class NamespaceMarker { } }
namespace Welririx.UI.Servers { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Applet { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Controls.GridEvents { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Controls.Item { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Data { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.MetaData { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Services { internal static class NamespaceMarker { } }
namespace Welririx.Utilities.DescriptionGeneration { internal static class NamespaceMarker { } }
namespace Welririx.Web.HttpHandlers { internal static class NamespaceMarker { } }
