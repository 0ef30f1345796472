// Stand-in for Android.Support.V7.Widget's RecyclerView (support library): a list whose rows its
// adapter creates and binds; the phone asks for them when it shows the screen.
using Android.Content;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }

        internal Adapter CurrentAdapter { get; private set; }

        public void SetLayoutManager(LayoutManager layout) { }
        public void SetAdapter(Adapter adapter) => CurrentAdapter = adapter;

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}
