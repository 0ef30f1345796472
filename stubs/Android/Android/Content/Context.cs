// Stand-in for Android.Content: Context (the app's environment: system services, activities, services,
// files, resources), Intent (the messages between screens and services) and the dialog and service
// callbacks. The work is done by the stand-in phone, Android.App.Phone.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database.Sqlite;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string LayoutInflaterService = "layout_inflater";

        public Context ApplicationContext => Phone.Application;
        public string PackageName => Phone.Manifest.Root.Attribute("package")?.Value;
        public PackageManager PackageManager => new PackageManager();
        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case NotificationService: return new NotificationManager();
                case LocationService: return new Android.Locations.LocationManager();
                case LayoutInflaterService: return LayoutInflater.From(this);
                default: return null;
            }
        }

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public void StartActivity(Intent intent) => Phone.Post(() => Phone.Launch(this, intent, -1));
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public ComponentName StartService(Intent service)
        {
            Phone.Post(() => Phone.StartService(service));
            // This always returns a fresh empty ComponentName, even when no such service exists,
            // unlike Android, which returns null then.
            return new ComponentName();
        }

        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            Phone.Post(() => Phone.BindService(service, conn, flags));
            // This always returns true, unlike Android, which returns false when the service
            // cannot be bound.
            return true;
        }

        public void UnbindService(IServiceConnection conn) => Phone.Post(() => Phone.UnbindService(conn));

        public bool StopService(Intent service)
        {
            // This always returns true, unlike Android, which returns true only when a matching
            // service was running and was stopped.
            Phone.Post(() => Phone.StopService(service.Type));
            return true;
        }

        public Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Android.DataFolder.Path, "databases", name));

        /// <summary>Creates the (empty) database file in the app's data folder if it is missing.</summary>
        public SQLiteDatabase OpenOrCreateDatabase(string name, FileCreationMode mode, SQLiteDatabase.ICursorFactory factory)
        {
            string path = GetDatabasePath(name).Path;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The mode and factory arguments are ignored.
            if (!File.Exists(path)) File.WriteAllBytes(path, new byte[0]);
            return new SQLiteDatabase(path);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        ClearTop = 0x4000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context packageContext, Type type) { Type = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal Type Type { get; }
        internal string Action { get; }
        internal Android.Net.Uri Data { get; }
        internal ActivityFlags Flags { get; private set; }
        internal Bundle Extras { get; } = new Bundle();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtra(string name, string value) { Extras.Values[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { Extras.Values[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Values.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;

        public override string ToString() => Type != null ? Type.Name : (Action + " " + Data).Trim();
    }

    public class ComponentName : Java.Lang.Object
    {
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    /// <summary>
    /// This carries no Which value, unlike Xamarin's, which tells which button was pressed.
    /// </summary>
    public class DialogClickEventArgs : EventArgs
    {
    }
}
