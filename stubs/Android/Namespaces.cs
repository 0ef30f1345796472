// Stand-in: namespaces of Android that the code names only in `using` lines (a namespace exists in an
// assembly only with a type in it, hence the markers).
namespace Android.Database { internal class NamespaceMarker { } }
namespace Android.Media { internal class NamespaceMarker { } }
namespace Android.Support.V4.Content { internal class NamespaceMarker { } }
namespace Java.Util { internal class NamespaceMarker { } }
