/*
 * Exposes an activity's background image view and drawables to background-setting code.
 */
using Android.Widget;
using Android.Content;

namespace BelsaZa.Activities
{
	public interface IBackgroundImageActivity
	{
		ImageView GetBackgroundImageView ();
		Android.Graphics.Drawables.Drawable GetDrawable (int id);
	}
}
