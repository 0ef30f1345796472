// Stand-in for Android.App's dialogs: AlertDialog (with its Builder), ProgressDialog, DatePickerDialog
// and TimePickerDialog. A shown dialog is kept by the phone (Phone) and shown on its screen; the
// phone's "dialog BUTTON" presses a button (or sets the picker's value) and runs its handler.
using System;
using System.Globalization;
using Android.Content;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Context Context;
        internal bool Cancelable = true;
        internal IDialogInterfaceOnDismissListener DismissListener;

        public Dialog(Context context) { Context = context; }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show() => Phone.RunOnUiThread(() => { lock (Phone.Dialogs) if (!Phone.Dialogs.Contains(this)) Phone.Dialogs.Add(this); });

        public void Dismiss()
        {
            bool shown;
            lock (Phone.Dialogs) shown = Phone.Dialogs.Remove(this);
            if (shown) DismissListener?.OnDismiss(this);
        }

        /// <summary>The phone's "dialog BUTTON": false when the dialog has no such button.</summary>
        internal virtual bool Press(string button) => false;
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal readonly string[] ButtonTexts = new string[2];
        internal readonly EventHandler<DialogClickEventArgs>[] Buttons = new EventHandler<DialogClickEventArgs>[2];

        protected AlertDialog(Context context) : base(context) { }

        internal override bool Press(string button)
        {
            int which = button == "positive" ? 0 : button == "negative" ? 1 : -1;
            if (which < 0 || ButtonTexts[which] == null) return false;
            Buttons[which]?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
            return true;
        }

        public override string ToString() => $"{Title}: {Message}" +
            (ButtonTexts[0] != null ? $" [positive: {ButtonTexts[0]}]" : "") + (ButtonTexts[1] != null ? $" [negative: {ButtonTexts[1]}]" : "");

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(0, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(0, dialog.Context.Resources.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(1, text, handler);
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.DismissListener = listener; return this; }
            /// <summary>
            /// Create and Show always hand out the same dialog, so its buttons, title and listener
            /// are shared between calls, unlike Android, whose Builder makes a new dialog on each
            /// Create or Show.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.ButtonTexts[which] = text;
                dialog.Buttons[which] = handler;
                return this;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public void SetMessage(string message) => Message = message;

        public override string ToString() => "progress: " + Message;
    }

    public class DatePickerDialog : AlertDialog
    {
        DateTime date;
        readonly EventHandler<DateSetEventArgs> callBack;

        /// <summary>monthOfYear counts from 0, as on Android.</summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        /// <summary>"positive" keeps the shown date; a date (yyyy-MM-dd) sets it; "negative" cancels.</summary>
        internal override bool Press(string button)
        {
            if (DateTime.TryParseExact(button, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var picked)) date = picked;
            else if (button != "positive" && button != "negative") return false;
            Dismiss();
            if (button != "negative") callBack?.Invoke(this, new DateSetEventArgs(date));
            return true;
        }

        public override string ToString() => $"date picker: {date:yyyy-MM-dd} (answer with a date yyyy-MM-dd)";

        public class DateSetEventArgs : EventArgs
        {
            internal DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        TimeSpan time;
        readonly EventHandler<TimeSetEventArgs> callBack;

        /// <summary>
        /// is24HourView is ignored and the time is always printed as hh:mm, unlike Android, which
        /// picks a 12- or 24-hour clock from it.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.callBack = callBack;
            time = new TimeSpan(hourOfDay, minute, 0);
        }

        /// <summary>"positive" keeps the shown time; a time (HH:mm) sets it; "negative" cancels.</summary>
        internal override bool Press(string button)
        {
            if (TimeSpan.TryParseExact(button, "h\\:mm", CultureInfo.InvariantCulture, out var picked)) time = picked;
            else if (button != "positive" && button != "negative") return false;
            Dismiss();
            if (button != "negative") callBack?.Invoke(this, new TimeSetEventArgs(time.Hours, time.Minutes));
            return true;
        }

        public override string ToString() => $"time picker: {time:hh\\:mm} (answer with a time HH:mm)";

        public class TimeSetEventArgs : EventArgs
        {
            internal TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
