// Stand-in for Android.Database.Sqlite: the handle Context.OpenOrCreateDatabase returns for a
// database file in the app's data folder.
namespace Android.Database.Sqlite
{
    public class SQLiteDatabase : Java.Lang.Object
    {
        internal SQLiteDatabase(string path) { Path = path; }
        public string Path { get; }
        public void Close() { }

        public interface ICursorFactory
        {
        }
    }
}
