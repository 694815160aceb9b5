/*
 * Shows the settings screen and ties its switches and rows to app-wide preferences kept on
 * MyPayApplication. OnCreateView inflates the layout, sets initial control states, and only then
 * attaches the switch handlers and click listeners. Guests see the PIN, notification, fingerprint
 * and device sections hidden. The fingerprint switch waits for FingerprintHelper to initialise on
 * a background task, and OnStop releases it. Each switch handler writes its preference and starts
 * a push or server request; on failure, SubmitFailed or HandleException set the switch and the
 * preference back, detaching the handler while they do so that no second request goes out.
 */
using System;
using MyPay.AndroidApp.Helper.Fingerprint;
using MyPay.Core.API;
using System.Threading.Tasks;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Content;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model;
using MyPay.Core.BusinessLayer.GoogleAnalytics;

namespace MyPay.AndroidApp.Fragments
{
	/// <summary>
	/// Settings fragment.
	/// </summary>
	public class SettingsFragment : BaseFragment, View.IOnClickListener
	{
		private Switch _notificationSwitch;
		private Switch _touchIdSwitch;

		private TextView _changePinSetting, _changePasswordSetting, _manageDeviceSetting;

        private View _settingsView;

		public SettingsFragment()
		{
			Title = "SETTINGS";
		}

		#region Android Fragment Lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			base.OnCreateView(inflater, container, savedInstanceState);
            _settingsView = inflater.Inflate(Resource.Layout.tabSettings, null);
            _changePinSetting = _settingsView.FindViewById<TextView>(Resource.Id.changePinSetting);
            _changePasswordSetting = _settingsView.FindViewById<TextView>(Resource.Id.changePasswordSetting);
            _notificationSwitch = _settingsView.FindViewById<Switch>(Resource.Id.notificationSwitch);
            _touchIdSwitch = _settingsView.FindViewById<Switch>(Resource.Id.touchIdSwitch);
            _manageDeviceSetting = _settingsView.FindViewById<TextView>(Resource.Id.manageDeviceSetting);

            // Runs before the handlers below are attached, so setting the notification switch from
            // the saved preference starts no push registration.
            InitialiseControlStates();

            _notificationSwitch.CheckedChange += NotificationSwitchCheckChange;
        	_touchIdSwitch.CheckedChange += TouchIdSwitchCheckChange;

            _changePinSetting.SetOnClickListener (this);
			_changePasswordSetting.SetOnClickListener (this);
			_manageDeviceSetting.SetOnClickListener (this);

            return _settingsView;
        }

		private void InitialiseControlStates()
		{
			// Guests keep only the change-password row; the else branch hides the PIN,
			// notification, fingerprint and device containers.
			if (MyPayApplication.UserRole != UserRoles.Guest) 
			{
				// Users without MFA enabled lose the change-PIN section.
				if (!MyPayApplication.HasMfaEnabled)
				{
					_settingsView.FindViewById (Resource.Id.sectionChangePIN).Visibility = ViewStates.Gone;
				}
				_notificationSwitch.Checked = MyPayApplication.NotificationsEnabled;
				// Stays disabled until the background fingerprint check below finishes, so it
				// cannot be toggled meanwhile.
				_touchIdSwitch.Enabled = false;

                // Fingerprint setup runs off the UI thread; the continuation goes back through
                // RunOnUiThread because views may only be changed there.
                new TaskFactory().StartNew(() =>
				{
					FingerprintHelper.GetInstance().InitFingerprint(Activity);
                }).ContinueWith(t => 
				{
					Activity.RunOnUiThread(() => 
					{
                        // The saved preference is applied only when the device supports
                        // fingerprint, so an unsupported device never shows the switch as on. The
                        // handler is on by now, so it is taken off to send no request.
                        _touchIdSwitch.Enabled = FingerprintHelper.GetInstance().CurrentInstance.IsSupportedTouchId();
                        if (_touchIdSwitch.Enabled)
						{
							_touchIdSwitch.CheckedChange -= TouchIdSwitchCheckChange;
							_touchIdSwitch.Checked = MyPayApplication.UseFingerprint;
							_touchIdSwitch.CheckedChange += TouchIdSwitchCheckChange;
                    	}
                    });
                });
			} 
			else
			{
				_settingsView.FindViewById (Resource.Id.containerChangePin).Visibility = ViewStates.Gone;
				_settingsView.FindViewById (Resource.Id.notificationsContainer).Visibility = ViewStates.Gone;
				_settingsView.FindViewById (Resource.Id.touchIdContainer).Visibility = ViewStates.Gone;
				_settingsView.FindViewById (Resource.Id.manageDeviceContainer).Visibility = ViewStates.Gone;
			}
		}

        public override void OnStop()
        {
            base.OnStop();
            // Pairs with the InitFingerprint call made in InitialiseControlStates.
            FingerprintHelper.GetInstance().ReleaseFingerprint();
        }

		#endregion Android Fragment Lifecycle

        #region View.IOnClickListener Methods

		/// <summary>
		/// All three clickable rows share this listener and are told apart by view id; any other id
		/// does nothing.
		/// </summary>
		public void OnClick(View viewClicked)
		{
			switch (viewClicked.Id)
			{
				case Resource.Id.changePinSetting:
					ShowChangePinView ();
					break;
				case Resource.Id.changePasswordSetting:
					ShowFragmentView (new ChangePasswordFragment (), "SETTINGS");
					break;
				case Resource.Id.manageDeviceSetting:
					ShowFragmentView (new ManageDeviceFragment (), "SETTINGS");
					break;
			}
		}

        #endregion View.IOnClickListener Methods    

		#region SwitchCheckChange

		void NotificationSwitchCheckChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (e.IsChecked)
			{
				// RegisterForPush's result sets both the switch and the preference; if it returns
				// false, unchecking the switch here raises CheckedChange again with IsChecked
				// false, which runs the else branch below.
				MyPayApplication.NotificationsEnabled = _notificationSwitch.Checked = BaseActivity.RegisterForPush (
					() => 
					{
						_notificationSwitch.Enabled = true;
					},
					HandleException);
				// When registration started, the switch stays disabled until the success callback
				// enables it again; when it did not start, the switch is left enabled.
				_notificationSwitch.Enabled = !_notificationSwitch.Checked;
			} 
			else 
			{
				// The switch is disabled until the unregister callback or HandleException enables
				// it again; the preference is cleared at once, not after the reply.
				_notificationSwitch.Enabled = false;
				MyPayApplication.NotificationsEnabled = false;
				BaseActivity.UnregisterForPush (
					result => 
					{
						_notificationSwitch.Enabled = true;
					}, 
					HandleException);
			}
		}

		private void TouchIdSwitchCheckChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{   
			if (e.IsChecked)
			{	
				// Turning on needs at least one enrolled fingerprint; otherwise the user is
				// offered the system security settings and the switch goes back off.
				if (FingerprintHelper.GetInstance().CurrentInstance.GetDeviceTouchIdStatus() != FingerprintStatus.HasEnrolledTouchId)
				{
					DisplayNoFingerprintEnrolledDialog((dialog, args) => 
					{
						Intent intent = new Intent(Android.Provider.Settings.ActionSecuritySettings);
						Activity.StartActivityForResult(intent,0);
					});
					// Set back with this handler off, so no disable request goes out.
					_touchIdSwitch.CheckedChange -= TouchIdSwitchCheckChange;
					_touchIdSwitch.Checked = !e.IsChecked;
					_touchIdSwitch.CheckedChange += TouchIdSwitchCheckChange;
					return;
				}
			}
			else 
			{
				// Turning off clears the stored token before the request; turning on keeps the old
				// token until the success callback stores the new one.
				MyPayApplication.TouchIdToken = string.Empty;
			}
                    
			ShowProgressDialog ("Submitting ...");

			// Sends the new state for the current user; on success the returned token is stored,
			// and on failure SubmitFailed runs.
			Authorize.SetEnableTouchId(ApiRequest.Username, e.IsChecked, (token) =>
			{
					HideProgressDialog ();
					MyPayApplication.TouchIdToken = token;
			},SubmitFailed);
			// The preference is written at once, before the server replies; SubmitFailed sets the
			// switch and the preference back.
			MyPayApplication.UseFingerprint = e.IsChecked;
		}            

		/// <summary>
		/// Cancel only dismisses the dialog; the positive button runs the caller's handler.
		/// </summary>
		private void DisplayNoFingerprintEnrolledDialog(EventHandler<DialogClickEventArgs> onPositiveButtonClicked)
		{
			new AlertDialog.Builder(Activity)
				.SetMessage("Go to 'Settings -> Security -> Fingerprint' and register at least one fingerprint")
				.SetNegativeButton(Resource.String.Alert_Dialog_Cancel, (sender, args) =>
				{
						(sender as AlertDialog).Dismiss();
				})
				.SetPositiveButton(Resource.String.Common_Settings, onPositiveButtonClicked)
					.Create().Show();
		}

        /// <summary>
        /// Treats the switch's current state as the one that was sent, flips it with the handler
        /// detached, and sets UseFingerprint to match; the message it is given is replaced by a
        /// fixed one.
        /// </summary>
        private bool SubmitFailed(Exception ex, string message)
        {
            var isChecked = _touchIdSwitch.Checked;
            _touchIdSwitch.CheckedChange -= TouchIdSwitchCheckChange;
            _touchIdSwitch.Checked = !isChecked;
            _touchIdSwitch.CheckedChange += TouchIdSwitchCheckChange;
            MyPayApplication.UseFingerprint = !isChecked;
			HideProgressDialog ();
			return base.HandleException (ex, "Error. Please try again later!");
		}

		#endregion SwitchCheckChange

		#region Exception Handling

		/// <summary>
		/// Any exception routed here, including failures of the push calls, leaves notifications
		/// off: the switch is unchecked without firing its handler, enabled again, and the
		/// preference set to false. SubmitFailed calls the base version, so fingerprint failures
		/// leave notifications alone.
		/// </summary>
		protected override bool HandleException(Exception ex, string message)
		{
			_notificationSwitch.CheckedChange -= NotificationSwitchCheckChange;
			_notificationSwitch.Checked = false;
			_notificationSwitch.CheckedChange += NotificationSwitchCheckChange;
			_notificationSwitch.Enabled = true;
			MyPayApplication.NotificationsEnabled = false;
			return base.HandleException(ex, message);
		}

		#endregion Exception Handling

		private void ShowChangePinView(Bundle args = null)
		{
			var changePinFragment = new ChangePinFragment();
			// Arguments are set on the new fragment only when a bundle is given.
			if (args != null)
			{
				changePinFragment.Arguments = args;
			}
			ShowFragmentView(changePinFragment, "SETTINGS");
		}
	}
}
