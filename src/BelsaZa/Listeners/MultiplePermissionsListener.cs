/*
 * Callback objects for the Dexter permission library. MultiplePermissionsListener forwards
 * rationale requests to ApplicationActivity along with the permission token. DismissListener
 * cancels the pending request through that token when a dialog closes. ErrorListener logs Dexter
 * errors. Each class derives from Java.Lang.Object so it can implement the Java listener
 * interfaces.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;
using BelsaZa.Activities;

namespace BelsaZa.Listeners
{

    public class MultiplePermissionsListener : Java.Lang.Object, IMultiplePermissionsListener
    {
        private ApplicationActivity _activity = null;
        
        public MultiplePermissionsListener(ApplicationActivity activity)
        {
            _activity = activity;
        }
        /// <summary>
        /// The token is handed over so the activity can continue or cancel the request once the
        /// rationale has been shown.
        /// </summary>
        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, IPermissionToken token)
        {
            _activity.ShowRequestPermissionRationale(token);
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {
            
        }
    }

    public class DismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        IPermissionToken _token = null;
        public DismissListener(IPermissionToken token)
        {
            _token = token;
        }
        /// <summary>
        /// Dismissing the dialog in any way cancels the permission request held by this token.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
            _token.CancelPermissionRequest();
        }
    }

    public class ErrorListener : Java.Lang.Object, IPermissionRequestErrorListener
    {
        public void OnError(DexterError error)
        {
            // Errors are only written to the Android log under this tag; nothing is retried.
            Android.Util.Log.Error("BelsaZa.Persmission", error.ToString());
        }
    }
}
