/*
 * Looks up the icon, name and details views of a userActivity row once, so ActivityAdapter can
 * bind without repeated FindViewById calls. MainView keeps the whole row view.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace BelsaZa.ViewHolders
{
    public class ActivityViewHolder : RecyclerView.ViewHolder
    {
        public View MainView { get; set; }

        public TextView ActivityName { get; private set; }

        public TextView ActivityDetails { get; private set; }

        public ImageView ImageIcon { get; private set; }

        public ActivityViewHolder(View itemView) : base(itemView)
        {
            ImageIcon = itemView.FindViewById<ImageView>(Resource.Id.row_text_image);
            ActivityName = itemView.FindViewById<TextView>(Resource.Id.row_text_name);
            ActivityDetails = itemView.FindViewById<TextView>(Resource.Id.row_text_details);

            MainView = itemView;
        }

    }
}
