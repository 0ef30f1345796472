/*
 * Wraps common UI actions for one activity: a single non-cancelable progress dialog, error and
 * settings dialogs, toasts, networking-error feedback, and a helper that crops a bitmap to a
 * rounded shape. The progress dialog field is the only shared state, and the networking handler
 * hides it before choosing a message.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Plugin.Connectivity;
using RenriTec.ServerInterface;

namespace BelsaZa
{
    public class GuiHelper
    {
        private ProgressDialog mDialog;
        private Activity activity;

        public GuiHelper(Activity activity)
        {
            this.activity = activity;
        }

        public void ShowProgressDialog(string message)
        {
            // At most one progress dialog exists; while one is shown, later calls are ignored and
            // their message is not applied.
            if (mDialog == null)
            {
                mDialog = new ProgressDialog(this.activity);
                mDialog.SetMessage(message);
                mDialog.SetCancelable(false);
                mDialog.Show();
            }
        }

        public void HideProgressDialog()
        {
            if (mDialog != null)
            {
                mDialog.Dismiss();
                // Clearing the field lets the next ShowProgressDialog create a fresh dialog.
                mDialog = null;
            }
        }

        public AlertDialog.Builder CreateErrorDialog(Exception exception)
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this.activity);
            dialog.SetTitle("Error");
            dialog.SetMessage(exception.Message);
            dialog.SetCancelable(true);

            // The builder is returned unshown so callers can add buttons before calling Show.
            return dialog;
        }

        public void ToastText(string text, ToastLength length = ToastLength.Short)
        {
            Toast.MakeText(this.activity, text, length).Show();
        }
        /// <summary>
        /// A one-argument call binds to this overload rather than the one with a default parameter,
        /// so it shows a long toast.
        /// </summary>
        public void ToastText(string text)
        {
            Toast.MakeText(this.activity, text, ToastLength.Long).Show();
        }

        public void NetworkingErrorHandler(Exception ex)
        {
            // Dialog and toast calls must happen on the UI thread, so the work is posted there.
            activity.RunOnUiThread(delegate
            {
                this.HideProgressDialog();
                if (!CrossConnectivity.Current.IsConnected)
                {                    
                    this.ToastText("Connect to the internet");
                }
                else
                {
                    // With a connection, only NetworkingException and NotAcceptableException show
                    // a toast; any other exception just hides the progress dialog.
                    if (ex is NetworkingException)
                    {
                        this.ToastText("could not connect with server");
                    }

                    if (ex is NotAcceptableException)
                    {
                        this.ToastText(ex.Message);
                    }
                }
                
            });
        }

        public void ShowLocationServiceDisabledMessage(Context context)
        {
            var callGPSSettingIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // The dialog cannot be dismissed without a choice; Settings opens the system
            // location-source screen and Cancel does nothing.
            new Android.App.AlertDialog.Builder(context)
                .SetCancelable(false)
                .SetTitle("GPS disabled")
                .SetMessage(this.GetStringResource(BelsaZa.Resource.String.settingsDialog_text))
                .SetPositiveButton("Settings", (sender, args) => context.StartActivity(callGPSSettingIntent))
                .SetNegativeButton("Cancel", (sender, args) => { })
                .Create()
                .Show();
        }

        public string GetStringResource(int id)
        {
            return this.activity.Resources.GetString(id);
        }

        public static Bitmap GetRoundedCornerBitmap(Bitmap bitmap)
        {
            Bitmap output = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(output);

            Paint paint = new Paint();
            Rect rect = new Rect(0, 0, bitmap.Width, bitmap.Height);
            RectF rectF = new RectF(rect);
            // Integer division sets the corner radii to half the size, e.g. a 101x60 bitmap gets
            // radii 50 and 30, so the mask is an ellipse.
            float roundPx = bitmap.Width / 2;
            float roundPy = bitmap.Height / 2;

            paint.AntiAlias = true;
            // Clears the output to fully transparent so pixels outside the mask stay see-through.
            canvas.DrawARGB(0, 0, 0, 0);

            paint.Color = Android.Graphics.Color.Red;
            canvas.DrawRoundRect(rectF, roundPx, roundPy, paint);

            // SrcIn keeps the source bitmap only where the red mask was drawn; the mask colour
            // itself never shows.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
            canvas.DrawBitmap(bitmap, rect, rect, paint);

            return output;
        }
    }
}
