using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.Common.Model;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Sets the 4-digit PIN in two steps: the PIN is entered, then the screen is shown again with
    /// IsConfirmPin and PinNumber to confirm it. The server wants the password with the PIN: it
    /// comes as PasswordKey from the set-up prompt after a password login, otherwise the first
    /// step asks for it. Once saved, PIN login is turned on for this user.
    /// </summary>
    public class ChangePinFragment : BaseFragment
    {
        private const int PinLength = 4;

        private EditText _passwordEditText;
        private EditText _pinEditText;
        private bool _isFromPinPrompt;
        private bool _isConfirmPin;
        private string _password;
        private string _pinNumber;

        public ChangePinFragment()
        {
            Title = "CHANGE PIN";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.change_pin, container, false);

            _isFromPinPrompt = Arguments?.GetBoolean(MyPayArgument.IsFromPinPrompt) ?? false;
            _isConfirmPin = Arguments?.GetBoolean(MyPayArgument.IsConfirmPin) ?? false;
            _password = Arguments?.GetString(MyPayArgument.PasswordKey);
            _pinNumber = Arguments?.GetString(MyPayArgument.PinNumber);

            _passwordEditText = view.FindViewById<EditText>(Resource.Id.pinPasswordEditText);
            _pinEditText = view.FindViewById<EditText>(Resource.Id.pinEditText);
            var continueButton = view.FindViewById<Button>(Resource.Id.pinContinueButton);

            if (_isConfirmPin)
            {
                view.FindViewById<TextView>(Resource.Id.pinMessageText).Text = "Confirm your PIN";
                continueButton.Text = "Save";
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.pinMessageText).Text = "Enter a 4-digit PIN";
                continueButton.Text = "Continue";
                if (string.IsNullOrEmpty(_password))
                {
                    _passwordEditText.Visibility = ViewStates.Visible;
                }
            }

            continueButton.Click += delegate
            {
                HideKeyboard();
                if (_isConfirmPin)
                {
                    ConfirmPin();
                }
                else
                {
                    EnterPin();
                }
            };

            return view;
        }

        private void EnterPin()
        {
            if (_passwordEditText.Visibility == ViewStates.Visible)
            {
                if (string.IsNullOrEmpty(_passwordEditText.Text))
                {
                    ShowToastMessage(UIConstants.ErrorMessages.ErrorBlankPassword, _passwordEditText);
                    return;
                }

                _password = _passwordEditText.Text;
            }

            var pin = _pinEditText.Text ?? string.Empty;
            if (pin.Length != PinLength || !pin.All(char.IsDigit))
            {
                ShowToastMessage("Please enter a 4-digit PIN.", _pinEditText);
                return;
            }

            var arguments = new Bundle();
            arguments.PutBoolean(MyPayArgument.IsFromPinPrompt, _isFromPinPrompt);
            arguments.PutString(MyPayArgument.PasswordKey, _password);
            arguments.PutBoolean(MyPayArgument.IsConfirmPin, true);
            arguments.PutString(MyPayArgument.PinNumber, pin);
            ShowFragmentView(new ChangePinFragment { Arguments = arguments }, "SETTINGS");
        }

        private void ConfirmPin()
        {
            if (_pinEditText.Text != _pinNumber)
            {
                ShowAlertDialog("The PINs do not match. Please try again.", (sender, e) => StartAgain());
                return;
            }

            ShowProgressDialog(UIConstants.Saving);
            Authorize.UpdatePin(_pinNumber, _password, UpdatePinSuccess, UpdatePinFailed);
        }

        /// <summary>
        /// A user who sets a PIN becomes the device's main user, as after the set-up prompt (only a
        /// main user's UsePin is stored), and the PIN screen logs in under this username.
        /// </summary>
        private void UpdatePinSuccess(string result)
        {
            HideProgressDialog();
            MyPayApplication.UserRole = UserRoles.Main;
            MyPayApplication.UsePin = true;
            MyPayApplication.Username = ApiRequest.Username;

            ShowAlertDialog(_isFromPinPrompt ? UIConstants.PinSetUpSuccessAlert : UIConstants.PinChangeSuccessAlert, (sender, e) =>
            {
                if (_isFromPinPrompt)
                {
                    (Activity as HomeActivity)?.UpdateContentFragment(new LandingPageFragment(), "HOME");
                }
                else
                {
                    ShowFragmentView(new SettingsFragment(), "SETTINGS");
                }
            });
        }

        private bool UpdatePinFailed(Exception ex, string message)
        {
            HideProgressDialog();
            ShowAlertDialog(message, (sender, e) => StartAgain());
            return true;
        }

        /// <summary>
        /// Back to the first step; a typed password is asked for again, the one from the login
        /// is kept.
        /// </summary>
        private void StartAgain()
        {
            var arguments = new Bundle();
            arguments.PutBoolean(MyPayArgument.IsFromPinPrompt, _isFromPinPrompt);
            if (_isFromPinPrompt)
            {
                arguments.PutString(MyPayArgument.PasswordKey, _password);
            }

            ShowFragmentView(new ChangePinFragment { Arguments = arguments }, "SETTINGS");
        }
    }
}
