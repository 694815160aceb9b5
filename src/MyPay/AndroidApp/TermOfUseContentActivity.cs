/*
 * Shows the terms of use in a web view and leads on to login once they are accepted. OnCreate
 * loads the inline HTML and asks the web view to enable the accept button when loading finishes,
 * and both the accept and back views route their clicks to OnClick. Accepting clears the
 * application's first-launch flag and opens LoginPinActivity when UsePin is set, otherwise
 * LoginActivity.
 */
namespace MyPay.AndroidApp
{
	using Android.App;
	using Android.Content.PM;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using AndroidX.AppCompat.App;
	using AndroidX.Core.Content;
	using MyPay.AndroidApp.CustomControls;
	using MyPay.Core;

	/// <summary>
	/// NoHistory drops this screen once the user moves on, so Back from the login screen does not
	/// return here; it is not exported, so only this app can start it.
	/// </summary>
	[Activity(Label = "TermOfUseContentActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyPayTheme.Splash", NoHistory = true, Exported = false)]
	public class TermOfUseContentActivity : AppCompatActivity, View.IOnClickListener
	{
		/// <summary>
		/// Found at the end of OnCreate; the load-finished lambda reads this field when it runs,
		/// not when it is registered.
		/// </summary>
		private TextView _tvAccept;
		private MyPayWebView _webview;

		public void OnClick(View v)
		{
			switch (v.Id)
			{
				case Resource.Id.btnAccept:
					var application = this.Application as MyPayApplication;
					// When the application object is not a MyPayApplication, the click does
					// nothing and the user stays here.
					if (application == null)
					{
						return;
					}

					// No Finish call is made here; with NoHistory the system finishes this
					// activity once the login screen covers it.
					application.IsFirstLaunch = false;
					if (application.UsePin)
					{
						StartActivity(typeof(LoginPinActivity));
					}
					else
					{
						StartActivity(typeof(LoginActivity));
					}
					break;

				case Resource.Id.tvBack:
					// Back closes the screen without changing the first-launch flag.
					Finish();
					break;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// SetStatusBarColor exists only from API 21, hence the check; drawing system bar
			// backgrounds and clearing translucent status are both needed for the colour to show.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				var window = Window;
				window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				window.ClearFlags(WindowManagerFlags.TranslucentStatus);
				window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.dc_teaberry)));
			}

			SetContentView(Resource.Layout.term_of_use);

			_webview = FindViewById<MyPayWebView>(Resource.Id.webviewMyNotifications);
			// The terms text is kept inline with a null base URL; its font tag sets size and
			// colour for all of it, so changing the wording means editing this string.
			_webview.LoadDataWithBaseURL(null, @"<!DOCTYPE html>
<html>
<body>
<font size=""2"" color=""#596679"" face=""Roboto-Regular"">
1. By installing and using the MyPay mobile app you agree to these terms. We may occasionally update them and, if we do, we will make every effort to let you know. Your continued use of the MyPay app after any changes will mean that you agree to the amended terms.
<br></br>
2. This app is owned and provided by Selvavan Solutions Limited (Selvavan Payroll).
<br></br>
3. You also agree to the Selvavan Group privacy policy as published on our website at <a href =""https://selvavan.example/nz/en/legal/privacy-policy"">https://selvavan.example/nz/en/legal/privacy-policy</a>. We will comply with all applicable privacy laws and regulations and will take care to protect your data.
<br></br>
4. We may suspend, modify or withdraw the operation of this app or any of its functionality at any time at our discretion. This may be necessary if any threat is posed to the app or any of the systems which support it, or for maintenance. Where we can, we will give you advanced notice of any modification or suspension.
<br></br>
5. You are responsible for your device security settings and you must take every possible care to prevent unauthorised or fraudulent use of your device or this app. We recommend that you regularly change your device passcode and MyPay app login details. You must immediately stop using this app if you become aware that your login credentials have been compromised in any way and inform your Payroll Administrator. Selvavan Payroll does not accept any liability for any information loss or any other occurrence resulting from a breach of device security. Selvavan Payroll cannot warrant the security of any information transmitted or received through this app.
<br></br>
6. Selvavan Payroll may collect and use information about your use of this app to improve its functionality. The app may send you push notifications about the content, features, services or other information. You may opt out of receiving these notifications at any time by changing the settings on your device.
<br></br>
7. Selvavan Payroll endeavours to ensure that content provided via this app is complete, accurate and up-to-date but does not give any warranty or guarantee that it is. All information displayed on the app is provided by you or your employer. If you consider that any details are incorrect, or if you have any questions, please contact your Payroll Administrator.
<br></br>
8. The MyPay app may contain links to third party websites or services that are not controlled or provided by Selvavan Payroll. We have no control over, and do not take any responsibility for, the content, privacy policies, or practices of any third-party websites or services.
<br></br>
9. Selvavan Payroll does not accept any liability in connection with the use of the MyPay mobile app, whether in respect of any content or the display of, or failure to display, any content, or otherwise, however it arises. Selvavan Payroll will not be liable for any indirect, consequential or special loss or damage of any nature in connection with the use of this app, whether arising in contract, tort (including negligence) or otherwise.
<br></br>
10. If you are an employee of a New Zealand-based customer of Selvavan Payroll, New Zealand law applies to these terms. Alternatively, if you are an employee of an Australian-based customer of Selvavan Payroll, Australian law applies to these terms. These terms set out the complete agreement between us in relation to your use of the MyPay mobile app.
</font>
</body>
</html>", "text/html; charset=utf-8", "UTF-8", null);

			// Enabling accept here ties it to the page having finished loading.
			_webview.OnLoadFinish(() =>
			{
				_tvAccept.Enabled = true;
			});

			// Back and accept share this activity as their click listener, and OnClick tells them
			// apart by view id.
			FindViewById<TextView>(Resource.Id.tvBack).SetOnClickListener(this);
			_tvAccept = FindViewById<TextView>(Resource.Id.btnAccept);
			_tvAccept.SetOnClickListener(this);
		}
	}
}
