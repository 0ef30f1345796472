// Stand-in for Java.IO: a file path on the phone (here a path on disk).
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string name) { Path = System.IO.Path.Combine(parent.Path, name); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        public override string ToString() => Path;
    }
}
