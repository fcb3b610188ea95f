// Stand-in: src/AcMgHlrData.cs imports these host namespaces without using a type from them; a
// namespace exists across assemblies only through a type in it, so each holds one empty type.
namespace Autodesk.AutoCAD.Geometry { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Colors { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.ApplicationServices { internal static class NamespaceMarker { } }
