using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Full-screen dialog telling the user where to reset a forgotten password: the app has no
    /// reset of its own, the password being the one of the payroll's web applications.
    /// </summary>
    public class ForgotPasswordFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.forgot_password, container, false);
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            view.FindViewById<TextView>(Resource.Id.forgot_password_message).Text =
                "To reset your password, use the forgotten password option of " + UIConstants.GetDeclarationText()
                + " applications, or contact your Payroll Administrator.";
            view.FindViewById<Button>(Resource.Id.button_ok).Click += delegate
            {
                Dismiss();
            };
            return view;
        }

        public override void OnResume()
        {
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            base.OnResume();
        }
    }
}
