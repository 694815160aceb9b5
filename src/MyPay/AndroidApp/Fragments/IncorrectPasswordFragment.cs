/*
 * Shows a full-screen dialog telling the user the password was wrong, with one OK button that
 * dismisses it. The view and the no-title request are set up in OnCreateView, and the window is
 * stretched to full size in OnResume.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace MyPay.AndroidApp.Fragments
{
    public class IncorrectPasswordFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.dialog_incorrect_password, container, false);
            // With the no-title feature the dialog shows no title bar and the layout fills the
            // window.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            view.FindViewById<Button>(Resource.Id.okButton).Click += (sender,args) => 
            {
                Dismiss();
            };
            return view;
        }

        public override void OnResume()
        {
            // The window is sized to fill the screen in both directions on every resume, before
            // the base call runs.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            base.OnResume();
        }
    }
}
