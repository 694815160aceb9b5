/*
 * Shows a two-factor authentication declaration and reports the user's choice to the caller as the
 * activity result. Declining sets Canceled and finishes at once; accepting opens a confirmation
 * prompt whose OK sets Ok and finishes, while its Cancel sets Canceled but leaves the screen open.
 * The declaration texts are set in code when the activity is created, one of them built from
 * UIConstants.GetDeclarationText.
 */
using System;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using Android.Graphics;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.AndroidApp.Helper;
using Exception = System.Exception;

namespace MyPay.AndroidApp
{
    /// <summary>
    /// Our MFA Declaration Activity class
    /// </summary>
    [Activity(Label = "MfaDeclarationActivity",
                ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
                Theme = "@style/MyPayTheme.Login",
                Exported = false,
                NoHistory = true)]
    // ReSharper disable once InconsistentNaming
    public class MfaDeclarationActivity : BaseActivity, View.IOnClickListener
    {
        public const int ACTIVITY_CODE = 100;
		
        // Our Views
        private TextView _tvAccept;
        private TextView _tvHeader;

        /// <summary>
        /// OnClick method to action button clicks
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.tv_accept:
                    RegisterDevice();
                    break;

                case Resource.Id.tv_decline:
                    // The caller receives Canceled; with NoHistory in the attribute, this screen
                    // also stays off the back stack.
                    SetResult(Result.Canceled);
                    Finish();
                    break;
            }
        }

		/// <summary>
		/// This method is called when the activity is being created.
		/// </summary>
		/// <param name="savedInstanceState">The saved state bundle if the activity is resuming from a saved state.</param>
		protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Status bar coloring is applied only on Lollipop and later; drawing system bar
            // backgrounds and clearing translucency let SetStatusBarColor take effect.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var window = Window;
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.SetStatusBarColor(new Color(ContextCompat.GetColor(this, Resource.Color.status_bar_colors)));
            }

			SetContentView(Resource.Layout.mfa_declaration_layout);

			// Both buttons go to OnClick, which tells them apart by view id.
			FindViewById<TextView>(Resource.Id.tv_decline).SetOnClickListener(this);
            _tvAccept = FindViewById<TextView>(Resource.Id.tv_accept);
			_tvAccept.SetOnClickListener(this);

            var declarationHeading = FindViewById<TextView>(Resource.Id.text_view_decl_header);
            declarationHeading.Typeface = FontHelper.MontserratBold(Assets);

			// Get views
			var declarationText1 = FindViewById<TextView>(Resource.Id.text_view_decl_1);
			var declarationText2 = FindViewById<TextView>(Resource.Id.text_view_decl_2);
			var declarationText3 = FindViewById<TextView>(Resource.Id.text_view_decl_3);
			var declarationText4 = FindViewById<TextView>(Resource.Id.text_view_decl_4);
			var declarationText5 = FindViewById<TextView>(Resource.Id.text_view_decl_5);

			// Assign text
			declarationText1.Text = "Two-factor authentication is a mandatory requirement.";

			declarationText2.Text = "Two-factor authentication will restrict access to your MyPay " +
			                       "account to this device only.";

			// The third sentence names whatever GetDeclarationText returns.
			var companyLogin = UIConstants.GetDeclarationText();
			declarationText3.Text = $"When you log into {companyLogin} applications, this device will be used " +
			                        "to authenticate on log in.";


            declarationText4.Text = "Only one device can be registered at one time.";

			declarationText5.Text = "To login to MyPay on another device, your first device must be deregistered.";
		}

        /// <summary>
        /// Register device.
        /// </summary>
        private void RegisterDevice()
        {
            // Show dialog to user
            ShowPrompt("Enable Two-Factor Authentication", "You are registering this device for "
                + "two-factor authentication.", (obj, eventArgs) =>
            {
                SetResult(Result.Ok);
                Finish();

            }, (obj, eventArgs) =>
            {
                // Cancel records Canceled without finishing, so the user stays on the declaration
                // and can accept again, which would replace this result with Ok.
                SetResult(Result.Canceled);

            }, "OK", "CANCEL");

        }

    }
}
