// Stand-in for Java.IO: a file path on the phone (here a path on disk).
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
    }
}
