/*
 * Keeps a local start date and time for a screen, shown in two text views. Tapping either view
 * opens the matching Android picker dialog. The activity must forward OnCreateDialog to
 * CreateDatePickerDialog so the dialog ids 1 and 2 resolve. Picking a date keeps the time, picking
 * a time keeps the date, and both refresh the display. StartTime hands the value out converted to
 * UTC.
 */
using Android.App;
using Android.Widget;
using Java.Util;
using System;

namespace BelsaZa.Activities.CreateChallengeActivity
{
    public class DateTimePicker
    {
        private const string DATE_FORMAT = "dd MMM yyyy";
        /// <summary>
        /// Formats times as 24-hour "HH:mm", for example 09:15.
        /// </summary>
        private const string TIME_FORMAT = "HH':'mm";

        private const int DATE_DIALOG_ID = 1;
        private const int TIME_DIALOG_ID = 2;

		private readonly int challengeStartTimeResourceId;

		private DateTime startTime;
        private Activity context;
		private int challengeStartdateResourceId;

		/// <summary>
		/// The two resource ids must name text views in the activity's current layout, because they
		/// are looked up immediately to attach click handlers and write the initial text.
		/// </summary>
		public DateTimePicker(Activity context, int challengeStartdateResourceId, int challengeStarttimeResourceId)
        {
            challengeStartTimeResourceId = challengeStarttimeResourceId;
            this.challengeStartdateResourceId = challengeStartdateResourceId;
            this.context = context;

            ConnectDateTimePickerEvents();

            startTime = DateTime.Now;
            UpdateDisplay();
        }

        public DateTime StartTime
        {
			get {
				// The value is stored as local time. Only this getter converts it to UTC.
				return startTime.ToUniversalTime ();
			}
        }

        public Android.App.Dialog CreateDatePickerDialog(int id)
		{
			switch (id) {
			case DATE_DIALOG_ID:
				// Android's date picker counts months from 0, so March, which DateTime calls 3, is
				// passed as 2.
				return new DatePickerDialog(context, OnDateSet,   startTime.Year, startTime.Month-1, startTime.Day);
			case TIME_DIALOG_ID:
				return new TimePickerDialog(context, OnTimeSet,  startTime.Hour, startTime.Minute, true);
			}
			return null;
		}

		private void ConnectDateTimePickerEvents() 
		{
            var startDateInput = context.FindViewById<TextView>(challengeStartdateResourceId);
            var startTimeInput = context.FindViewById<TextView>(challengeStartTimeResourceId);

            startDateInput.Click += (o,e) => {context.ShowDialog(DATE_DIALOG_ID);};
            startTimeInput.Click += (o,e) => {context.ShowDialog(TIME_DIALOG_ID);};
        }

        private void UpdateDisplay()
        {
            var startDateInput = context.FindViewById<TextView>(challengeStartdateResourceId);
            var startTimeInput = context.FindViewById<TextView>(challengeStartTimeResourceId);

            startDateInput.Text = startTime.ToString(DATE_FORMAT);
            startTimeInput.Text = startTime.ToString(TIME_FORMAT);
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e) 
		{
			// Replaces the date and keeps the hour, minute and second. A stored 5 Mar 14:30:20
			// with a picked 7 Apr becomes 7 Apr 14:30:20 local.
			startTime = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, startTime.Hour, startTime.Minute, startTime.Second, 0, DateTimeKind.Local);

            UpdateDisplay();
        }

        private void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e) 
		{
			// Replaces the hour and minute, keeps the date, and zeroes the seconds. A stored 5 Mar
			// 14:30:20 with a picked 09:15 becomes 5 Mar 09:15:00 local.
			startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day,e.HourOfDay, e.Minute, 0, 0, DateTimeKind.Local);

            UpdateDisplay();
        }
    }
}
