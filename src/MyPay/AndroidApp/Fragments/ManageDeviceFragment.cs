/*
 * Shows whether the user has a device registered for two-factor authentication and lets them
 * register this device or deregister the one shown. Loading calls API.MFA.GetAuthDevices, and
 * OnDevicesLoaded picks the registered or unregistered layout depending on whether a device came
 * back. One button serves both actions, and SetUpManageDeviceButton swaps its handler. Registering
 * stores the returned token and reloads the device, which redraws the view; deregistering logs the
 * user out on success.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using MyPay.Common.Model;
using MyPay.Common.Model.MFA;
using MyPay.Core.ServiceAccessLayer;
using API = MyPay.Core.ServiceAccessLayer.API;
using MyPay.AndroidApp.Helper;

namespace MyPay.AndroidApp.Fragments
{
    public class ManageDeviceFragment : BaseFragment
    {
        private View _view;
        /// <summary>
        /// The device from the last load; null means none is registered, and DeregisterDevice reads
        /// its SecureAuthId.
        /// </summary>
        private AuthDevicesResponse _device;

        public ManageDeviceFragment()
        {
            Title = "Manage Device";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _view = inflater.Inflate(Resource.Layout.fragment_managedevice, null);
            // The progress dialog stays up until OnDevicesLoaded hides it; failures go to
            // HandleException.
            ShowProgressDialog("Loading data...");
            API.MFA.GetAuthDevices(OnDevicesLoaded, HandleException);
            return _view;
        }

        private void OnDevicesLoaded(AuthDevicesResponse device)
        {
            _device = device;
            HideProgressDialog();
            InitialiseView();
        }

        private void InitialiseView()
        {
            if (_device != null)
            {
                ShowRegisteredDeviceView();
            }
            else
            {
                ShowNoRegisteredDeviceView();
            }
        }

        private void ShowNoRegisteredDeviceView()
        {
            var messageTextView = _view.FindViewById<TextView>(Resource.Id.managedevice_messageText);
            messageTextView.Text = "You have not registered MyPay on any devices.";
            messageTextView.Visibility = ViewStates.Visible;

            // Guests are told that no device is registered but get no register button.
            var viewState = MyPayApplication.UserRole == UserRoles.Guest ? ViewStates.Gone : ViewStates.Visible;
            SetUpManageDeviceButton(OnRegisterClick, "Register this device", Resource.Drawable.button_blue, viewState);
        }

        private void ShowRegisteredDeviceView()
        {
            SetUpTextView(Resource.Id.managedevice_messageText, "You have registered MyPay on the following device.");
            SetUpTextView(Resource.Id.managedevice_suspectText, "If you suspect the device has not been authorised by you, please remove it immediately.");
            SetUpTextView(Resource.Id.managedevice_modelText, _device.DeviceModel);
            // The stored value is milliseconds since the Unix epoch; it is converted to local time
            // and shown as a two-digit day, abbreviated month, year and a 12-hour time with AM or
            // PM.
            SetUpTextView(Resource.Id.managedevice_registeredDetailsText, $"Registered on {DateTimeOffset.FromUnixTimeMilliseconds(_device.RegisteredDateUnixTimeStamp).ToLocalTime().ToString("dd/MMM/yyyy h:mm tt")}");
            SetUpManageDeviceButton(OnDeregisterClick, "Deregister this device", Resource.Drawable.button_dark_blue, ViewStates.Visible);
            _view.FindViewById<LinearLayout>(Resource.Id.managedevice_deviceDetailsLayout).Visibility = ViewStates.Visible;
        }

        private void SetUpTextView(int textViewId, string text)
        {
            var textView = _view.FindViewById<TextView>(textViewId);
            textView.Text = text;
            textView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The handler an earlier call set is taken off first, so the button runs only this one.
        /// </summary>
        private void SetUpManageDeviceButton(EventHandler onClickHandler, string text, int backgroundResourceId, ViewStates viewState)
        {
            var manageDeviceButton = _view.FindViewById<Button>(Resource.Id.managedevice_manageDeviceButton);
            // Both known handlers are removed, whichever was attached, because a reload after
            // registering turns the register button into the deregister button.
            manageDeviceButton.Click -= OnRegisterClick;
            manageDeviceButton.Click -= OnDeregisterClick;
            manageDeviceButton.Click += onClickHandler;
            manageDeviceButton.Text = text;
            manageDeviceButton.SetBackgroundResource(backgroundResourceId);
            manageDeviceButton.Visibility = viewState;
        }

        private void OnDeregisterClick(object sender, System.EventArgs eventArgs)
        {
            // Deregistering happens only if OK is chosen in the prompt; CANCEL has no handler.
            BaseActivity.ShowPrompt(
                "Deregister Device",
                "You are about to deregister MyPay as an authenticator, do you wish to continue? ",
                DeregisterDevice,
                null,
                "OK",
                "CANCEL");
        }

        private void OnRegisterClick(object sender, System.EventArgs eventArgs)
        {
            BaseActivity.ShowPrompt(
                "Enable Two-Factor Authentication",
                "You are registering this device for two-factor authentication.",
                RegisterDevice,
                null,
                "OK",
                "CANCEL");
        }

        private void DeregisterDevice(object sender, DialogClickEventArgs args)
        {
            ShowProgressDialog("Deregistering device...");
            // The deregister button is set up only in the registered view, so _device is not null
            // when this runs.
            API.MFA.MfaDeregisterDevice(_device.SecureAuthId, OnDeregisterSuccess, HandleException);
        }

        private void RegisterDevice(object sender, DialogClickEventArgs args)
        {
            // The registration details come from the application state via MfaHelper before the
            // request is sent.
            var auth = MfaHelper.GetRegisterDeviceAuthDetails(MyPayApplication);
            ShowProgressDialog("Registering device...");
            API.MFA.RegisterDevice(auth, OnRegisterSuccess, HandleException);
        }

        private void OnDeregisterSuccess(string result)
        {
            // A successful deregistration ends the session instead of refreshing this screen.
            BaseActivity.Logout(null);
        }
        private void OnRegisterSuccess(MfaResponse response)
        {
            // The new token replaces SsaToken, then the devices are loaded again so
            // OnDevicesLoaded redraws the view from the new result; the progress dialog from
            // RegisterDevice is hidden there.
            MyPayApplication.SsaToken = response.Token;
            API.MFA.GetAuthDevices(OnDevicesLoaded, HandleException);
        }
    }
}
