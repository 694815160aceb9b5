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
            Dialog.RequestWindowFeature(1);
            customView.FindViewById<Button>(Resource.Id.button_ok).Click += delegate
            {
                Dismiss();
            };
            return customView;
        }

        public override void OnResume()
        {
            // -1 is MATCH_PARENT, so the dialog window fills the screen in both directions; set
            // before base.OnResume runs.
            Dialog.Window.SetLayout(-1, -1);

            base.OnResume();
        }
    }
}
