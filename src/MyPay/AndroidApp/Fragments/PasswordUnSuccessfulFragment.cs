/*
 * A dialog that reports a failed password change. Its done button only dismisses it, and the user
 * stays on the current screen.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MyPay.AndroidApp.Fragments
{
    public class PasswordUnSuccessfulFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.change_password_error, container, false);
            // Window features must be requested before the dialog's content is set.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            Button okButton = view.FindViewById<Button>(Resource.Id.changePasswordErrorDoneButton);
            okButton.Click += delegate
            {
                Dismiss();
            };
            return view;
        }
    }
}
