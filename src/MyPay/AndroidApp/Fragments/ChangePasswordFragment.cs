/*
 * Checks that all three password fields are filled and that the two new entries match, then sends
 * the change through Authorize.ChangePassword while a progress dialog is shown. Whichever callback
 * answers hides that dialog first, then shows the matching result dialog. The three fields are
 * looked up once in OnCreateView and are only read when the button is clicked, so ChangePassword
 * depends on the view having been created.
 */
using System;
using System.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Settings page that changes the password: the old one, the new one twice. The outcome is
    /// shown in the password dialogs; a successful change goes back to the settings.
    /// </summary>
    public class ChangePasswordFragment : BaseFragment
    {
        private EditText _oldPasswordEditText;
        private EditText _newPasswordEditText;
        private EditText _confirmPasswordEditText;

        public ChangePasswordFragment()
        {
            Title = "CHANGE PASSWORD";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.change_password, container, false);

            _oldPasswordEditText = view.FindViewById<EditText>(Resource.Id.oldPasswordEditText);
            _newPasswordEditText = view.FindViewById<EditText>(Resource.Id.newPasswordEditText);
            _confirmPasswordEditText = view.FindViewById<EditText>(Resource.Id.confirmPasswordEditText);
            view.FindViewById<Button>(Resource.Id.changePasswordButton).Click += delegate
            {
                ChangePassword();
            };

            return view;
        }

        private void ChangePassword()
        {
            HideKeyboard();
            // The fields are checked in screen order, and the toast points at the first blank one.
            // For example, with the old password filled and the new one blank, the toast sits on
            // the new field and nothing is sent.
            foreach (var editText in new[] { _oldPasswordEditText, _newPasswordEditText, _confirmPasswordEditText })
            {
                if (string.IsNullOrEmpty(editText.Text))
                {
                    ShowToastMessage(UIConstants.ErrorMessages.ErrorBlankPassword, editText);
                    return;
                }
            }

            // This is a plain string comparison, so a difference in case or a trailing space
            // counts as a mismatch.
            if (_newPasswordEditText.Text != _confirmPasswordEditText.Text)
            {
                ShowToastMessage("The new passwords do not match.", _confirmPasswordEditText);
                return;
            }

            // The dialog stays up until ChangePasswordSuccess or ChangePasswordFailed hides it.
            ShowProgressDialog(UIConstants.Processing);
            Authorize.ChangePassword(_oldPasswordEditText.Text, _newPasswordEditText.Text, ChangePasswordSuccess, ChangePasswordFailed);
        }

        private void ChangePasswordSuccess(string result)
        {
            HideProgressDialog();
            new PasswordSuccessfulFragment().Show(Activity.FragmentManager.BeginTransaction(), nameof(PasswordSuccessfulFragment));
        }

        /// <summary>
        /// The server refuses a wrong old password as unauthorised, with a message about the
        /// password; any other failure keeps the server's message as a toast.
        /// </summary>
        private bool ChangePasswordFailed(Exception ex, string message)
        {
            HideProgressDialog();
            // Only a WebException that carries an HTTP response gives a status code. Any other
            // exception leaves response null and falls through to the general toast.
            var response = (ex as WebException)?.Response as HttpWebResponse;
            // The stem "assword" matches both "Password" and "password" in the server's text.
            if (response?.StatusCode == HttpStatusCode.Unauthorized && message.Contains("assword"))
            {
                // Only the old password is cleared so it can be typed again; the two new entries
                // are kept.
                _oldPasswordEditText.Text = string.Empty;
                new IncorrectPasswordFragment().Show(Activity.FragmentManager.BeginTransaction(), nameof(IncorrectPasswordFragment));
                return true;
            }

            ShowToastMessage(message);
            new PasswordUnSuccessfulFragment().Show(Activity.FragmentManager.BeginTransaction(), nameof(PasswordUnSuccessfulFragment));
            return true;
        }
    }
}
