// Stand-in for Android.App.Activity: a screen of the app. The stand-in phone (Phone) creates it from an
// intent and drives its lifecycle; its content view is built from the layout XML under Resources/layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        internal enum LifeState { Created, Started, Resumed, Stopped }

        internal LifeState State;
        internal bool Finishing;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<Action> PendingResults = new List<Action>();
        internal View Content;
        internal IMenu OptionsMenu;
        internal View Focused;
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual Dialog OnCreateDialog(int id) => null;
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Restart() => OnRestart();
        internal void Resume() => OnResume();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void NewIntent(Intent intent) => OnNewIntent(intent);

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);
        public void SetContentView(View view) => Content = view;
        /// <summary>
        /// The theme is ignored, so the activity's look never changes, unlike Android, which
        /// applies the theme resource to the activity.
        /// </summary>
        public void SetTheme(int resid) { }

        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

        /// <summary>Runs at once on the main thread, else posts to its queue (as Android does).</summary>
        public void RunOnUiThread(Action action) => Phone.RunOnUiThread(action);

        public void Finish()
        {
            Finishing = true;
            Phone.Post(Phone.Settle);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Post(() => Phone.Launch(this, intent, requestCode));

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        /// <summary>Managed dialogs: created once per id by OnCreateDialog, shown again on later calls.</summary>
        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var dialog))
                managedDialogs[id] = dialog = OnCreateDialog(id);
            dialog?.Show();
        }

        /// <summary>The options menu is rebuilt (OnCreateOptionsMenu) the next time it is shown.</summary>
        public void InvalidateOptionsMenu() => OptionsMenu = null;
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    /// <summary>Named by a `using static` line only.</summary>
    public class ActivityManager : Java.Lang.Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}
