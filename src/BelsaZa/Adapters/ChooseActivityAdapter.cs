/*
 * Feeds model Activity items to a spinner-style list. Each row shows the activity name and keeps
 * its ActivityId in an invisible TextView, so the id travels with the row view.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RenriTec.Model;

namespace BelsaZa.Adapters
{
    public class ChooseActivityAdapter : BaseAdapter<Activity>
    {
        private Context _context;

        private IList<Activity> _activities;
        private LayoutInflater _inflater = null;

        /// <summary>
        /// On an IList, LINQ Count() uses the list's Count property instead of enumerating.
        /// </summary>
        public override int Count => _activities.Count();

        public override Activity this[int position] => _activities[position];

        public ChooseActivityAdapter(Context context, IList<Activity> activities)
        {
            _activities = activities;
            _context = context;
        }
        /// <summary>
        /// The item id is simply the position, not ActivityId.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The inflater is looked up once, on the first GetView, and then reused.
            if(_inflater == null)
            {
                _inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            }
            
            // A recycled row is reused as it is. Inflation happens only when none is passed in, so
            // every field set below must be set on each call.
            if(convertView == null)
            {
                convertView = _inflater.Inflate(Resource.Layout.SpinnerListItem, parent, false);
            }
            TextView hiddenId     = convertView.FindViewById<TextView>(Resource.Id.hiddenActivityId);
            TextView activityName = convertView.FindViewById<TextView>(Resource.Id.activityName);

            // Invisible hides the id but, unlike Gone, still keeps its space in the row layout.
            hiddenId.Visibility = ViewStates.Invisible;
            hiddenId.Text = _activities[position].ActivityId.ToString();
            activityName.Text = _activities[position].Name;

            return convertView;
        }
    }
}
