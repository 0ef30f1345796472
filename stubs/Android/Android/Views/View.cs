// Stand-in for Android.Views: View and ViewGroup (the widget tree of a screen), LayoutInflater (builds
// the tree from the layout XML under Resources/layout), the options menu (IMenu, IMenuItem,
// MenuInflater reading Resources/menu) and the view enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        /// <summary>
        /// A view with no id has Id 0 here, unlike Android, where it is -1 (NO_ID).
        /// </summary>
        public int Id { get; set; }
        /// <summary>The id's name for views built in code (the stand-in's own screens); else from the app's Resource.Id.</summary>
        internal string Name;
        public ViewStates Visibility { get; set; }
        public bool Activated { get; set; }
        public bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        /// <summary>
        /// Always null, unlike Android, which gives the window's token once the view is attached.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public T FindViewById<T>(int id) where T : View => (T)All().FirstOrDefault(v => v.Id == id);

        /// <summary>
        /// These three calls change nothing on the view.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundDrawable(Drawable d) { }
        public void SetPadding(int left, int top, int right, int bottom) { }

        internal virtual IEnumerable<View> All() { yield return this; }
        internal virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        internal void SetFocus(bool hasFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        internal string IdName => Name ?? ResourceTable.ShortName(Id);

        public class FocusChangeEventArgs : EventArgs
        {
            internal FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// There is no check that the child already has a parent, unlike Android, which throws
        /// IllegalStateException.
        /// </summary>
        public void AddView(View child) => Children.Add(child);

        internal override IEnumerable<View> All() => base.All().Concat(Children.SelectMany(c => c.All()));
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum SoftInput
    {
        StateVisible = 4,
        AdjustResize = 16
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Build(ResourceTable.Xml(resource).Root);
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        /// <summary>One element: the stand-in type of the element's (last dotted) name; unknown containers
        /// become plain ViewGroups.
        /// &lt;fragment class="..."&gt; creates the fragment and registers it with the activity.</summary>
        View Build(XElement e)
        {
            string id = (string)e.Attribute(android + "id");
            int viewId = id == null ? 0 : ResourceTable.Id("id", id.Substring(id.IndexOf('/') + 1));
            View view;
            if (e.Name.LocalName == "fragment")
            {
                // Only the class attribute is read, unlike Android, which also takes android:name.
                var fragment = (Android.Support.V4.App.Fragment)Activator.CreateInstance(FindType((string)e.Attribute("class"), typeof(Android.Support.V4.App.Fragment)));
                fragment.Id = viewId;
                (context as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.Add(fragment);
                view = new FragmentView(context, fragment);
            }
            else
            {
                // An unknown tag becomes a plain View or ViewGroup, unlike Android, which throws
                // InflateException.
                Type type = FindType(e.Name.LocalName, typeof(View)) ?? (e.HasElements ? typeof(ViewGroup) : typeof(View));
                view = (View)Activator.CreateInstance(type, context);
            }
            view.Id = viewId;
            if (view is Android.Widget.TextView text) text.Text = ResourceTable.Text((string)e.Attribute(android + "text"));
            if (view is Android.Widget.ImageView image) image.Image = ((string)e.Attribute(android + "src"))?.Split('/').Last();
            string visibility = (string)e.Attribute(android + "visibility");
            if (visibility != null) view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child));
            return view;
        }

        static Type FindType(string name, Type baseType) => typeof(View).Assembly.GetTypes()
            .FirstOrDefault(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.Name == name.Substring(name.LastIndexOf('.') + 1));
    }

    /// <summary>Where a layout's &lt;fragment&gt; stands in the view tree.</summary>
    internal class FragmentView : View
    {
        internal FragmentView(Context context, Android.Support.V4.App.Fragment fragment) : base(context) { Fragment = fragment; }
        internal Android.Support.V4.App.Fragment Fragment { get; }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
    }

    internal class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    internal class MenuItem : IMenuItem
    {
        internal string Title;
        internal bool Visible = true;
        public int ItemId { get; internal set; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        internal MenuInflater() { }

        /// <summary>Adds the &lt;item&gt;s of Resources/menu/NAME.xml to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            foreach (var item in ResourceTable.Xml(menuRes).Descendants("item"))
            {
                string id = (string)item.Attribute(android + "id");
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = id == null ? 0 : ResourceTable.Id("id", id.Substring(id.IndexOf('/') + 1)),
                    Title = ResourceTable.Text((string)item.Attribute(android + "title")),
                    Visible = (string)item.Attribute(android + "visible") != "false"
                });
            }
        }
    }
}
