/*
 * Shows a fixed layout as a full-screen dialog with no title; its OK button dismisses it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace MyPay.AndroidApp.Fragments
{
    public class WhatIsMyPayFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var customView = inflater.Inflate(Resource.Layout.what_is_mypay, container, false);
            // Removes the dialog's title bar so that only the inflated layout shows.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            customView.FindViewById<Button>(Resource.Id.button_ok).Click += delegate
            {
                Dismiss();
            };
            return customView;
        }

        public override void OnResume()
        {
            // MatchParent in both directions makes the dialog window fill the screen; set before
            // base.OnResume runs.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            base.OnResume();
        }
    }
}
