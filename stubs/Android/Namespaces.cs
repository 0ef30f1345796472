// Stand-in: namespaces of Android that the code names only in `using` lines.
namespace Android.Content { internal class NamespaceMarker { } }
namespace Android.Util { internal class NamespaceMarker { } }
namespace Android.Net { internal class NamespaceMarker { } }
namespace Android.Locations { internal class NamespaceMarker { } }
