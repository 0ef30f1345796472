// Stand-in for Android.Runtime (Xamarin.Android): the attribute naming the app's Resource class and
// the id manager its static constructors call (ids are final here, so it has nothing to update).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
