// Stand-in for Android.Widget: the widgets of the app's screens (text, buttons, switch, images,
// spinner and list with their adapters) and toasts, which the phone (Android.App.Phone) keeps and shows.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; }
        public void SetTextColor(Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class Switch : Button
    {
        public Switch(Context context) : base(context) { }
        public bool Checked { get; set; }

        /// <summary>A tap toggles the switch before its Click handlers run.</summary>
        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        /// <summary>What the view shows: a bitmap, or the name of a drawable resource.</summary>
        internal object Image;
        public int ImageAlpha { get; set; }
        public void SetImageBitmap(Bitmap bm) => Image = bm;
        public void SetImageResource(int resId) => Image = Android.Content.Res.ResourceTable.ShortName(resId);
        public void SetImageDrawable(Drawable drawable) => Image = drawable;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    /// <summary>A view whose rows come from an adapter (Spinner, ListView).</summary>
    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;

        public AdapterView(Context context) : base(context) { }

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                adapter.Changed += DataSetChanged;
                DataSetChanged();
            }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal virtual void DataSetChanged() { }
        internal void RaiseItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        internal void RaiseItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        internal int Selected = -1;

        /// <summary>A changed selection is reported to ItemSelected from the main-thread queue, as
        /// Android reports it on its next layout pass.</summary>
        public void SetSelection(int position)
        {
            if (position == Selected) return;
            Selected = position;
            Phone.Post(() => RaiseItemSelected(position));
        }

        /// <summary>A spinner with rows always has one chosen: the first, until another is.</summary>
        internal override void DataSetChanged()
        {
            if (Selected < 0 && Adapter.Count > 0) SetSelection(0);
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Message("toast: " + text);
    }
}
