/*
 * Adapts a list of challenges to rows of a list view. Each row shows a title, an info line and an
 * image loaded from the challenge's image URL. Rows are recycled through a view holder kept in the
 * row's Tag.
 */
using System.Collections.Generic;
using Android.Widget;
using RenriTec.Model;
using Android.OS;
using Java.Lang;
using Android.App;
using Activity = Android.App.Activity;
using System;
using Android.Graphics;
using File = System.IO.File;

namespace BelsaZa.Activities.ChallengeListActivity
{
	public class ChallengeListAdapter : BaseAdapter<Challenge>
	{
		/// <summary>
		/// Held by reference. ChallengeListActivity passes a fresh ToList copy for each load.
		/// </summary>
		List<Challenge> items;
		private Activity context;

		public ChallengeListAdapter (Activity context, List<Challenge> items)
		{
			this.items = items;
			this.context = context;
		} 

		public override int Count 
		{
			get { return items.Count; }
		}
		 

		public override Challenge this[int position]
		{
			get { return items[position]; }
		}
		 
		/// <summary>
		/// The id is simply the row position.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var challengeAtPosition = items [position];

			ChallengeViewHolder viewHolder = null;
			var view = convertView;

			// A new row is inflated only when there is nothing to recycle. A recycled row brings
			// its holder back through Tag.
			if (view == null) {
				view = context.LayoutInflater.Inflate (Resource.Layout.ChallengeListRow, null);
				viewHolder = new ChallengeViewHolder ();
				viewHolder.challengeTitleView = view.FindViewById<TextView> (Resource.Id.challengeRowTitle);
				viewHolder.challengeInfoView = view.FindViewById<TextView> (Resource.Id.challengeRowInfo);
				viewHolder.challengeImageView = view.FindViewById<ImageView> (Resource.Id.challengeRowImage);
				view.Tag = viewHolder;
			}
			else 
			{
				viewHolder = (ChallengeViewHolder)view.Tag;
			}

			// The views are looked up again from the row on every call, and the info text is
			// forced to white.
			viewHolder.challengeTitleView = view.FindViewById<TextView>(Resource.Id.challengeRowTitle);
			viewHolder.challengeInfoView = view.FindViewById<TextView>(Resource.Id.challengeRowInfo);
			viewHolder.challengeInfoView.SetTextColor(Color.White);
			viewHolder.challengeImageView = view.FindViewById<ImageView>(Resource.Id.challengeRowImage);

			ModelToGuiMappingHelper.MapChallengeValuesToGUI (
				challengeAtPosition, viewHolder.challengeTitleView, viewHolder.challengeInfoView, context.Assets);
			SmartImageLoader.DisplayImage (challengeAtPosition.imageUrl, viewHolder.challengeImageView);

			return view;
		}
	}

	/// <summary>
	/// Derives from Java.Lang.Object because View.Tag stores a Java object.
	/// </summary>
	class ChallengeViewHolder : Java.Lang.Object
	{
		public TextView challengeTitleView { get; set; }
		public TextView challengeInfoView { get; set; }
		public ImageView challengeImageView { get; set; }
		 
	}
}
