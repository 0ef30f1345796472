/*
 * Binds a list of UserActivity records to RecyclerView rows. OnCreateViewHolder inflates the
 * userActivity layout into an ActivityViewHolder. OnBindViewHolder fills in the name, an icon
 * chosen by activity type and a comma-joined details line. The list is stored as passed and is not
 * copied.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using BelsaZa.ViewHolders;
using RenriTec.Model;

namespace BelsaZa
{
    public class ActivityAdapter : RecyclerView.Adapter
    {
        IList<UserActivity> _userActivities;

        public ActivityAdapter(IList<UserActivity> userActivities)
        {
            _userActivities = userActivities;
        }

        public override int ItemCount => _userActivities.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // This assumes every holder was created by OnCreateViewHolder, so the cast yields an
            // ActivityViewHolder.
            var activityViewHolder = holder as ActivityViewHolder;
            var currentUserActivity = _userActivities[position];

            activityViewHolder.ActivityName.Text = currentUserActivity.ActivityType;

            var detailsStrings = new List<string>();
            // Distance is shown only when mileage is mandatory and Km has a value. "F" uses two
            // decimals in the current culture, so 12.5 gives "12.50 km".
            if (currentUserActivity.IsMandatoryMileage && currentUserActivity.Km != null)
            {
                detailsStrings.Add($"{currentUserActivity.Km.Value.ToString("F")} km");
            }

            if (currentUserActivity.IsMandatoryTime)
            {
                // Duration is in seconds. For example, 5400 s becomes 1.5 hours, shown as "1.50
                // h".
                var time = TimeSpan.FromSeconds(currentUserActivity.Duration);
                detailsStrings.Add($"{time.TotalHours:F} h");
            }

            // The match is exact and case-sensitive. Any other type, including one with different
            // casing, gets the generic ic_activity icon.
            switch (currentUserActivity.ActivityType)
            {
                case "Cycling":
                    activityViewHolder.ImageIcon.SetImageResource(Resource.Drawable.ic_cycling);
                    break;
                case "Swimming":
                    activityViewHolder.ImageIcon.SetImageResource(Resource.Drawable.ic_swimming);
                    break;
                case "Running":
                    activityViewHolder.ImageIcon.SetImageResource(Resource.Drawable.ic_run);
                    break;
                default:
                    activityViewHolder.ImageIcon.SetImageResource(Resource.Drawable.ic_activity);
                    break;
            }

            // With neither detail the text is empty. With both it reads "12.50 km, 1.50 h".
            activityViewHolder.ActivityDetails.Text = string.Join(", ", detailsStrings);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.userActivity, parent, false);
            var activityViewHolder = new ActivityViewHolder(view);
            return activityViewHolder;
        }
    }
}
