// Stand-in for Android.Graphics, a renderer: a Bitmap keeps its size, a Canvas draws nothing; colours,
// paints and rects are taken as given, typefaces are fonts found in the app's Assets.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// No size check: zero or negative sizes are kept, unlike Android, which throws
        /// IllegalArgumentException.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public override string ToString() => $"bitmap {Width}x{Height}";

        public sealed class Config : Java.Lang.Object
        {
            Config() { }
            public static Config Argb8888 { get; } = new Config();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { }

        public void DrawARGB(int a, int r, int g, int b) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public Xfermode SetXfermode(Xfermode xfermode) => xfermode;
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(Rect r) { }
    }

    public struct Color
    {
        /// <summary>
        /// The components are dropped, so every Color is equal to every other.
        /// </summary>
        public Color(int r, int g, int b) { }
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface() { }

        /// <summary>Throws when the font isn't in the app's Assets, as Android does.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) =>
            File.Exists(mgr.PathOf(path)) ? new Typeface() : throw new FileNotFoundException("Font asset not found " + path);
    }
}
