// Stand-in for Dexter (Com.Karumi.Dexter), the runtime-permission helper: the stand-in phone grants
// every permission asked for, so Check reports to the listener at once, with no rationale to show.
using System.Collections.Generic;
using Android.App;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;

namespace Com.Karumi.Dexter
{
    public interface IPermissionToken
    {
        void ContinuePermissionRequest();
        void CancelPermissionRequest();
    }

    /// <summary>
    /// Empty here; Dexter's report says which permissions were granted or denied.
    /// </summary>
    public class MultiplePermissionsReport : Java.Lang.Object
    {
    }

    /// <summary>The request builder: Dexter.WithActivity(a).WithPermissions(...).WithListener(l)...Check().</summary>
    public class Dexter : Java.Lang.Object
    {
        IMultiplePermissionsListener listener;

        Dexter() { }

        public static Dexter WithActivity(Activity activity) => new Dexter();

        /// <summary>
        /// Permissions are ignored here; Dexter requests each one from the system.
        /// </summary>
        public Dexter WithPermissions(params string[] permissions) => this;
        public Dexter WithListener(IMultiplePermissionsListener listener) { this.listener = listener; return this; }
        /// <summary>
        /// The error listener is dropped, so OnError is never called; Dexter reports request errors
        /// to it.
        /// </summary>
        public Dexter WithErrorListener(IPermissionRequestErrorListener errorListener) => this;
        public Dexter OnSameThread() => this;

        public void Check() => listener?.OnPermissionsChecked(new MultiplePermissionsReport());
    }
}

namespace Com.Karumi.Dexter.Listener
{
    public class PermissionRequest : Java.Lang.Object
    {
    }

    public class DexterError : Java.Lang.Object
    {
    }

    public interface IPermissionRequestErrorListener
    {
        void OnError(DexterError error);
    }
}

namespace Com.Karumi.Dexter.Listener.Multi
{
    public interface IMultiplePermissionsListener
    {
        void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> permissions, IPermissionToken token);
        void OnPermissionsChecked(MultiplePermissionsReport report);
    }

    public class CompositeMultiplePermissionsListener : Java.Lang.Object, IMultiplePermissionsListener
    {
        readonly IMultiplePermissionsListener[] listeners;

        public CompositeMultiplePermissionsListener(params IMultiplePermissionsListener[] listeners) { this.listeners = listeners; }

        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> permissions, IPermissionToken token)
        {
            foreach (var listener in listeners) listener.OnPermissionRationaleShouldBeShown(permissions, token);
        }

        public void OnPermissionsChecked(MultiplePermissionsReport report)
        {
            foreach (var listener in listeners) listener.OnPermissionsChecked(report);
        }
    }
}
