/*
 * Routes app launch to the first screen: the terms of use on first launch, the PIN login when a
 * PIN is in use, and the regular login otherwise.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.OS;
using System;
using Android.Views;
using MyPay.AndroidApp.Helper;
using Android.Widget;
using MyPay.Core;
using Exception = System.Exception;

namespace MyPay.AndroidApp
{
    [Activity(Theme = "@style/MyPayTheme.Splash", Label = "MyPay", MainLauncher = true, NoHistory = true, Exported = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var app = ApplicationContext as MyPayApplication;
            
            // If the application context is not a MyPayApplication, both checks fail and
            // LoginActivity opens.
            if (app != null && app.IsFirstLaunch)
            {
                StartActivity(typeof(TermOfUseStartActivity));
            }
            else if (app != null && app.UsePin)
            {
                StartActivity(typeof(LoginPinActivity)); 
            }
            else 
            {
                StartActivity(typeof(LoginActivity)); 
            }
        }
    }
}
