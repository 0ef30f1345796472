// Stand-in for Android.Graphics, a renderer: a Bitmap keeps its size and its picture's bytes, a Canvas
// draws one bitmap onto another by handing the bytes on; colours, paints, rects and typefaces
// (fonts read from the app's Assets) are kept as given.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        /// <summary>A picture of the given size; data are its encoded bytes (null for a blank one).</summary>
        internal Bitmap(int width, int height, byte[] data) { Width = width; Height = height; Data = data; }

        public int Width { get; }
        public int Height { get; }
        internal byte[] Data { get; set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, null);

        public override string ToString() => $"bitmap {Width}x{Height}";

        public sealed class Config : Java.Lang.Object
        {
            Config() { }
            public static Config Argb8888 { get; } = new Config();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap) { this.bitmap = bitmap; }

        public void DrawARGB(int a, int r, int g, int b) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => this.bitmap.Data = bitmap.Data;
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
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        internal int Left, Top, Right, Bottom;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(Rect r) { }
    }

    public struct Color
    {
        public Color(int r, int g, int b) { R = (byte)r; G = (byte)g; B = (byte)b; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public override string ToString() => $"#{R:x2}{G:x2}{B:x2}";
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string path) { Path = path; }
        internal string Path { get; }

        /// <summary>Throws when the font isn't in the app's Assets, as Android does.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) =>
            File.Exists(mgr.PathOf(path)) ? new Typeface(path) : throw new FileNotFoundException("Font asset not found " + path);
    }
}
