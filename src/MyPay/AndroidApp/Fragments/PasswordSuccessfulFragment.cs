/*
 * A dialog that confirms a password change. Its done button dismisses it and, when the host is
 * HomeActivity, switches the content to the settings screen.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MyPay.AndroidApp.Fragments
{
    public class PasswordSuccessfulFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.change_password_successfully, container, false);
            // The title bar is removed here, in OnCreateView, because window features must be
            // requested before the dialog's content is set.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            Button okButton = view.FindViewById<Button>(Resource.Id.changePasswordDoneButton);
            okButton.Click += delegate
            {
                // The host is read before Dismiss so that the navigation after it uses the same
                // activity.
                var activity = Activity as HomeActivity;
                Dismiss();
                if (activity is not null)
                {
                    activity.UpdateContentFragment(new SettingsFragment(), "SETTINGS");
                }
            };
            return view;
        }
    }
}
