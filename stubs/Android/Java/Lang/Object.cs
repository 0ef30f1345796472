// Stand-in for Java.Lang.Object, the base of every Android binding object (Xamarin.Android).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public IntPtr Handle => IntPtr.Zero;
        public virtual void Dispose() { }
        public override string ToString() => GetType().Name;
    }
}
