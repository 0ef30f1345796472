/*
 * Lets the user submit distance and time for an activity by hand, optionally tied to a challenge
 * passed as JSON from the challenge list. On creation it styles the fields, enables only the km or
 * time inputs the session marks as mandatory, and picks a sport header image. A new launch swaps
 * in the new challenge through OnNewIntent. Submitting builds an attempt from session values,
 * validates and fills it from the text inputs and the picked start time, and uploads it through a
 * REST store. After success, a 300 ms timer returns to TrackingSelectionActivity with ClearTop.
 */
using System;
using System.Timers;
using RenriTec;
using RenriTec.Model;
using RenriTec.Controllers;
using RenriTec.Enums;
using RenriTec.Validator;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using RenriTec.ServerInterface;
using RenriTec.Helper;
using BelsaZa.Activities.CreateChallengeActivity;

namespace BelsaZa.Activities
{
/// <summary>
/// SingleTask means a second launch reuses this instance instead of stacking a new one, and
/// OnCreate is not run again for it; OnNewIntent takes the new launch's challenge.
/// </summary>
[Activity(Label = "Track your km manually", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTask, Theme = "@style/Theme.obnoria",
          ScreenOrientation = ScreenOrientation.Portrait)]
public class ManualTrackingActivity : ApplicationActivity, IBackgroundImageActivity
{
	/// <summary>
	/// Null when the launch carried no challenge JSON. The attempt then goes out without a
	/// ChallengeId.
	/// </summary>
	private Challenge challenge;
	private GuiHelper guiHelper;

	private Timer popActivityTimer;

	private EditText kmInput;
	private EditText minutesInput;
	private EditText hoursInput;

	private ImageView sportImage;
	private Button submitButton; 
    
	private TextView _activityName;
	private TextView _participationDateText;
	private TextView _manualStartDate;
	private TextView _manualStartTime;
	private DateTimePicker _dateTimePicker;

	/// <summary>
	/// Called when an input loses focus, to close the soft keyboard bound to that field's window.
	/// </summary>
	public void HideKeyboard(View view)
	{
		InputMethodManager imm = (InputMethodManager)GetSystemService (InputMethodService);
		imm.HideSoftInputFromWindow (view.WindowToken, 0);
	}
		

	protected override void OnCreate (Bundle savedInstanceState)
	{
		base.OnCreate (savedInstanceState);
		SetContentView(Resource.Layout.ManualTrackingLayout);
		Library.BackgroundImageController.Instance.SetBackground (this);

		// Must run before SetSportImage and InitializeListeners, which use the views it looks up.
		InitializeUIFields();
		SetSportImage ();
		InitializeListeners();
		guiHelper = new GuiHelper (this);

		// Read after the UI is set up. Only the title depends on it here.
		challenge = getNextChallengeFromIntent ();

		if (challenge != null) {
			Title = "Submit km to " + challenge.title;
		}
	}

	protected override void OnNewIntent (Intent intent)
	{
		base.OnNewIntent (intent);
		// Intent is replaced first, because getNextChallengeFromIntent reads the activity's Intent
		// property. Fields and enabled states set in OnCreate are not refreshed.
		Intent = intent;
		challenge = getNextChallengeFromIntent ();
		Title = challenge != null ? "Submit km to " + challenge.title : "Track your km manually";
	}

	protected override Dialog OnCreateDialog(int id)
	{
		// Lets the DateTimePicker's ShowDialog ids 1 and 2 resolve to its dialogs.
		return _dateTimePicker.CreateDatePickerDialog (id);
	}
		
	private void InitializeUIFields()
	{
		Typeface typeface = Typeface.CreateFromAsset (Assets, "fonts/Arial.ttf");
		Typeface typefaceBold = Typeface.CreateFromAsset (Assets, "fonts/arialbd.ttf");

		var timelabel = FindViewById<TextView> (Resource.Id.time);
		var kmlabel = FindViewById<TextView> (Resource.Id.kmLabel);

		sportImage = FindViewById<ImageView> (Resource.Id.sportIcon);
		kmInput = FindViewById<EditText> (Resource.Id.mkmInput); 
		minutesInput = FindViewById<EditText> (Resource.Id.mminutesInput); 
		hoursInput = FindViewById<EditText> (Resource.Id.mhoursInput); 
		submitButton = FindViewById<Button> (Resource.Id.submitButton);
		_activityName = FindViewById<TextView> (Resource.Id.activityLabel);
		_participationDateText = FindViewById<TextView> (Resource.Id.participationDate);
		_manualStartDate = FindViewById<TextView> (Resource.Id.manualStartDate);
		_manualStartTime = FindViewById<TextView> (Resource.Id.manualStartTime);

		timelabel.Typeface = typefaceBold;
		kmlabel.Typeface = typefaceBold;
		kmInput.Typeface = typefaceBold;
		minutesInput.Typeface = typefaceBold;
		hoursInput.Typeface = typefaceBold;
		_activityName.Typeface = typefaceBold;
		_participationDateText.Typeface = typefaceBold;
		_manualStartDate.Typeface = typefaceBold;
		_manualStartTime.Typeface = typefaceBold;

		kmInput.FocusChange += EditTextFocusChanged;
		minutesInput.FocusChange += EditTextFocusChanged;
		hoursInput.FocusChange += EditTextFocusChanged;

		// A field that is not mandatory for the session's activity is disabled.
		kmInput.Enabled = SessionHelper.Instance.CurrentIsMandatoryMileage;
		minutesInput.Enabled = SessionHelper.Instance.CurrentIsMandatoryTime;
		hoursInput.Enabled = SessionHelper.Instance.CurrentIsMandatoryTime;

		_activityName.Text = SessionHelper.Instance.CurrentActivityName;

		_manualStartDate.Text = DateTime.Now.ToString("dd MMM yyyy");
		_manualStartTime.Text = DateTime.Now.ToString ("HH:mm");
		// The picker writes its own current date and time into these two labels as it is
		// constructed.
		_dateTimePicker = new DateTimePicker (this, Resource.Id.manualStartDate, Resource.Id.manualStartTime);

		submitButton.Typeface = typeface;
	}
	void EditTextFocusChanged (object sender, View.FocusChangeEventArgs e)
	{
		if (!e.HasFocus)
		{
			HideKeyboard ((EditText)sender);
		}
	}
	private void InitializeListeners()
	{
		submitButton.Click += OnSubmitButtonClick;
	}

	private void SetSportImage()
	{
		RenriTec.Helper.Session session = SessionHelper.Instance;
		// Any activity type other than running, swimming or cycling gets the generic image.
		switch(session.CurrentActivityType) 
		{
		case ActivityType.Running:
			sportImage.SetImageResource (Resource.Drawable.header_running);
			break;
		case ActivityType.Swimming:
			sportImage.SetImageResource (Resource.Drawable.header_swimming);
			break;
		case ActivityType.Cycling:
			sportImage.SetImageResource (Resource.Drawable.header_cycling);
			break;
		default:
			sportImage.SetImageResource (Resource.Drawable.all_activities);
			break;
		}
	}

	void OnSubmitButtonClick (object o, EventArgs e)
	{
		ChallengeAttempt challengeAttempt = CreateChallengeAttemptWithBaseValues ();

		// The mandatory flags from the session tell the validator which inputs must be present.
		ManualChallengeAttemptValidator validator = new ManualChallengeAttemptValidator (errorText => guiHelper.ToastText (errorText), 
			                                            warningText => guiHelper.ToastText (warningText)) { IsMandatoryMileage = SessionHelper.Instance.CurrentIsMandatoryMileage, 
			IsMandatoryTime = SessionHelper.Instance.CurrentIsMandatoryTime };

		// Parses the km, hours and minutes strings together with the picker's UTC start time, and
		// fills the attempt. On false, validation messages have already been toasted.
		bool isValid = validator.ValidateValuesAndEnrichManualAttempt (
			               kmInput.Text, hoursInput.Text, minutesInput.Text, 
			               _dateTimePicker.StartTime, challengeAttempt);

		if (!isValid)
			return;

		// A fresh store, with its own auth controller, is built for each submit.
		ChallengeAttemptRESTStore challengeAttemptRESTStore = InitChallengeAttemptRESTStore ();

		challengeAttemptRESTStore.CreateChallengeAttempt (challengeAttempt, ManualChallengeAttemptSuccessfullyCreated);
		guiHelper.ShowProgressDialog("Uploading...");
	}



	private ChallengeAttempt CreateChallengeAttemptWithBaseValues()
	{
		ChallengeAttempt challengeAttempt = new ChallengeAttempt  {
			ActivityType = SessionHelper.Instance.CurrentActivityType,
			TrackingType = SessionHelper.Instance.CurrentTrackingType,
			ActivityId = SessionHelper.Instance.CurrentActivityID,
			ActivityName = SessionHelper.Instance.CurrentActivityName,
			ParticipatedAt = DateTime.Now
		};
		if (challenge != null) 
		{
			challengeAttempt.ChallengeId = challenge.id;
		}

		return challengeAttempt;
	}

	private void ManualChallengeAttemptSuccessfullyCreated(ChallengeAttempt manualAttempt)
	{
		// Dialog and toast work is marshalled to the UI thread. The timer starts from the calling
		// thread.
		RunOnUiThread (delegate () {
			guiHelper.HideProgressDialog ();
			guiHelper.ToastText ("You submitted " + manualAttempt.ActivityName + ". Well done!");
		});

		CreateTimerToPopActivityAfterAHalfSecond ();
	}
	private ChallengeAttemptRESTStore InitChallengeAttemptRESTStore()
	{
		IDeviceInformation deviceInformation = new DeviceInformationAndroid (this);

		// The base server address comes from StaticConfiguration.
		ChallengeAttemptRESTStore challengeAttemptRESTStore = new ChallengeAttemptRESTStore (RenriTec.StaticConfiguration.ServerAddress("https://tracking.example/api"), deviceInformation);

		challengeAttemptRESTStore.OnNetworkingError += guiHelper.NetworkingErrorHandler;

		var authController = new AuthenticationControllerFactory ().CreateAuthenticationController (this);
		authController.HandleAuthenticationFor (challengeAttemptRESTStore);
		 
		return challengeAttemptRESTStore;
	}

	private Challenge getNextChallengeFromIntent()
	{
		string nextChallengeJson = Intent.GetStringExtra (ChallengeListActivity.ChallengeListActivity.NEXT_CHALLENGE_INTENT_KEY);

		// A missing or empty extra yields null rather than a deserialization attempt.
		if(!String.IsNullOrEmpty(nextChallengeJson))
		{
			RenriTec.ServerInterface.Deserializer deserializer = new RenriTec.ServerInterface.Deserializer ();
			return deserializer.Deserialize<Challenge> (nextChallengeJson);
		}
		else 
		{
			return null;
		}
	}

	private void CreateTimerToPopActivityAfterAHalfSecond()
	{
		// The interval is 300 ms.
		popActivityTimer = new Timer (300);
		popActivityTimer.Elapsed += PopActivity;
		popActivityTimer.Start ();
	}

	private void PopActivity(object sender, ElapsedEventArgs e)
	{
		// Elapsed fires on a pool thread and repeats by default, so the timer is stopped before
		// navigating.
		popActivityTimer.Stop ();
		// ClearTop finishes the activities above TrackingSelectionActivity, this one included,
		// when that activity is already in the task.
		StartActivity (new Intent (this, typeof(TrackingSelectionActivity)).AddFlags (ActivityFlags.ClearTop));
	}

	public ImageView GetBackgroundImageView() {
		return FindViewById<ImageView> (Resource.Id.gradientImageView);
	}
}

}
