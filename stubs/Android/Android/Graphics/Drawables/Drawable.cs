// Stand-in for Android.Graphics.Drawables: a drawable resource, kept by its name.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name) { Name = name; }
        internal string Name { get; }
        public override string ToString() => Name;
    }
}
