/*
 * Declares a portrait activity that sets no content view, so it shows only its theme's window
 * background.
 */
using Android.App;
using Android.OS;

namespace MyPay.AndroidApp
{
    [Activity(Label = "What Is MyPay", Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    // ReSharper disable once InconsistentNaming
    public class WhatIsMyPayActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
    }
}
