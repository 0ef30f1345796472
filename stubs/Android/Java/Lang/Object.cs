// Stand-in for Java.Lang.Object, the base of every Android binding object (Xamarin.Android).
namespace Java.Lang
{
    public class Object
    {
        public override string ToString() => GetType().Name;
    }
}
