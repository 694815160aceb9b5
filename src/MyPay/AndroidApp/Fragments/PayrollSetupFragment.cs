/*
 * Loads payroll setup data through a chain of callbacks, then builds an expandable layout from it.
 * The chain runs countries, then the profile form, bank accounts and giving details, then
 * KiwiSaver or superannuation details depending on the default country. Each step stores its
 * result in a field and starts the next request, and the last step reads all the fields, so the
 * steps must run in this order. Every step shares LoadPayrollSetupFailure. That method lets a "not
 * permitted" profile error continue with no form and ends everything else with an error dialog
 * that navigates back. The Request Change button opens a mail chooser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Controls.PayrollSetup;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.HR;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Payslip;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.BusinessLayer.Model.PayrollSetup;
using MyPay.Core.ServiceAccessLayer.API;

namespace MyPay.AndroidApp.Fragments
{
    public class PayrollSetupFragment : BaseFragment
    {
        #region =====VARIABLES=====

        /// <summary>
        /// This is set by the error dialog's OK handler to the screen it returns to.
        /// </summary>
        private BaseFragment _fragmentToShow;
        private View _view;
        private LinearLayout _rootView;
        private Button _btnRequestChange;
        private PayrollSetupExpandableLayout _payrollSetupExpandableLayout;
        /// <summary>
        /// The profile result replaces this. It becomes null when a "not permitted" profile error
        /// continues the chain.
        /// </summary>
        private FormViewModel _payrollDetailData = new FormViewModel();
        /// <summary>
        /// GetGivingDetailsSuccess branches on this value. Any value other than "NZ" or "OZ" skips
        /// both retirement calls.
        /// </summary>
        private string _currentCountry = string.Empty;
        /// <summary>
        /// This turns true once the profile step has passed, including the null case. After that, a
        /// later "not permitted" error is not mistaken for a profile permission error.
        /// </summary>
        private bool _payrollDetailsLoaded;
        private IList<AccountBankDetailsModel> _listAccountBankDetails;
        private IList<GivingDetailsModel> _listGivingDetails;
        /// <summary>
        /// Stays null unless the country is "NZ".
        /// </summary>
        private KiwiSaverDetailsModel _kiwiSaverDetails;
        /// <summary>
        /// Stays null unless the country is "OZ".
        /// </summary>
        private SuperannuationDetailsModel _superannuationDetails;

        #endregion =====VARIABLES=====

        #region =====CONSTRUCTORS=====

        public PayrollSetupFragment()
        {
            Title = "PAYROLL SETUP";
        }

        #endregion =====CONSTRUCTORS=====

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.payroll_setup, null);
            _rootView = _view.FindViewById<LinearLayout>(Resource.Id.layoutContainer);
            _btnRequestChange = _view.FindViewById<Button>(Resource.Id.buttonRequestChange);
            _btnRequestChange.Click += ShowSendMail;

            // One progress dialog covers the whole chain. It is hidden only in
            // CreatePayrollSetupView or LoadPayrollSetupFailure.
            ShowProgressDialog("Loading data...");
            Core.API.PublicHolidays.GetCountries(GetCountryDataSuccess, LoadPayrollSetupFailure);

            return _view;
        }

        private void GetCountryDataSuccess(IList<CountryInfo> countries)
        {
            // A null country list is taken as no default country, and the chain goes on.
            if (Core.Extensions.IsNotNullValue(countries))
            {
                // The loop does not stop at the first match. If both countries were flagged as
                // default, the later one in the list would win: New Zealand then Australia gives
                // "OZ".
                foreach (var country in countries)
                {
                    // Only the default country sets the code. If neither New Zealand nor Australia
                    // is the default, _currentCountry stays empty.
                    if (country.Name.Equals("New Zealand") && country.Default)
                    {
                        _currentCountry = "NZ";
                    }
                    else if (country.Name.Equals("Australia") && country.Default)
                    {
                        _currentCountry = "OZ";
                    }
                }
            }
            // The profile request is made whether or not any country set a code.
            Profile.GetPersonalProfile(MyPayApplication.MyPayAccessInfo.PayrollDetailsFormTemplatedId, 0, DateTime.Today, GetPayrollDetailsSuccess, LoadPayrollSetupFailure);
        }

        private void GetPayrollDetailsSuccess(FormViewModel formViewModel)
        {
            _payrollDetailData = formViewModel;
            _payrollDetailsLoaded = true;
            PayrollSetup.GetBankAccountDetail(GetBankAccountDetailsSuccess, LoadPayrollSetupFailure);
        }

        private void GetBankAccountDetailsSuccess(IList<AccountBankDetailsModel> listAccountBankDetails)
        {
            _listAccountBankDetails = listAccountBankDetails;
            PayrollSetup.GetGivingDetails(GetGivingDetailsSuccess, LoadPayrollSetupFailure);
        }

        private void GetGivingDetailsSuccess(IList<GivingDetailsModel> listGivingDetails)
        {
            _listGivingDetails = listGivingDetails;
            // Any code other than "NZ" or "OZ" builds the view without KiwiSaver or
            // superannuation.
            if (_currentCountry.Equals("NZ"))
            {
                PayrollSetup.GetKiwisaverDetails(GetKiwisaverDetailsSuccess, LoadPayrollSetupFailure);
            }
            else if (_currentCountry.Equals("OZ"))
            {
                PayrollSetup.GetSuperannuationDetails(GetSuperannuationDetailsSuccess, LoadPayrollSetupFailure);
            }
            else
            {
                CreatePayrollSetupView();
            }
        }

        private void GetKiwisaverDetailsSuccess(KiwiSaverDetailsModel dataKiwiSaverDetails)
        {
            _kiwiSaverDetails = dataKiwiSaverDetails;
            CreatePayrollSetupView();
        }

        private void GetSuperannuationDetailsSuccess(SuperannuationDetailsModel dataSuperannuationDetails)
        {
            _superannuationDetails = dataSuperannuationDetails;
            CreatePayrollSetupView();
        }

        private void CreatePayrollSetupView()
        {
            // A null form, from the "not permitted" path, builds the layout with no data helper.
            if (Core.Extensions.IsNullValue(_payrollDetailData))
            {
                _payrollSetupExpandableLayout = new PayrollSetupExpandableLayout(Activity, null, _rootView,
                _currentCountry, _listAccountBankDetails, _listGivingDetails, _kiwiSaverDetails, _superannuationDetails);
            }
            else
            {
                EditProfileDataHelper dataHelper = new EditProfileDataHelper(_payrollDetailData);
                _payrollSetupExpandableLayout = new PayrollSetupExpandableLayout(Activity, dataHelper, _rootView,
                _currentCountry, _listAccountBankDetails, _listGivingDetails, _kiwiSaverDetails, _superannuationDetails);
            }
            // The Request Change button appears only after the layout has been built.
            _btnRequestChange.Visibility = ViewStates.Visible;
            HideProgressDialog();
        }

        private void ShowSendMail(object sender, EventArgs e)
        {
            GAEvent gaEvent = new GAEvent
            {
                Action = GAEventAction.Click,
                Category = GAEventCategory.PayrollSetup,
                Label = "Change Request PayrollSetup"
            };
            BaseActivity.SendGAEvent(gaEvent);

            HomeActivity.BackFromReportee = true;
            HomeActivity.BackFromChangeRequest = true;
            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraSubject, "Request to change payroll setup information");
            // The message/rfc822 MIME type limits the matching apps to ones that handle email
            // messages.
            emailIntent.SetType("message/rfc822");
            IList<ResolveInfo> resolveInfo = Context.PackageManager.QueryIntentActivities(emailIntent, 0);
            if (Core.Extensions.IsNotNullValue(resolveInfo))
            {
                foreach (var info in resolveInfo)
                {
                    // The first app whose package or activity name contains ".android.email" is
                    // the one the chooser offers. If none match, it offers every mail app.
                    if (info.ActivityInfo.PackageName.ToLower().Contains(".android.email") || info.ActivityInfo.Name.ToLower().Contains(".android.email"))
                    {
                        emailIntent.SetPackage(info.ActivityInfo.PackageName);
                        break;
                    }
                }
            }
            // The chooser is shown in every case, whether or not a package was pinned above.
            StartActivity(Intent.CreateChooser(emailIntent, "Send mail..."));
        }

        public bool LoadPayrollSetupFailure(Exception ex, string result)
        {
            // A "not permitted" error of the profile form request is treated as having no profile
            // form: the chain goes on with a null form, and on to bank details. Any other error
            // ends loading with the error dialog.
            if (!_payrollDetailsLoaded && result.Contains("The current operation is not permitted"))
            {
                GetPayrollDetailsSuccess(null);
            }
            else
            {
                HideProgressDialog();
                ShowErrorPayrollSetupDialog();
            }
            // Returns true on both paths.
            return true;
        }

        public void ShowErrorPayrollSetupDialog()
        {
            var dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.alert_dialog, null);
            var alertText = dialogView.FindViewById<TextView>(Resource.Id.txtAlertMessage);

            alertText.Text = "Loading payroll setup unsuccessful. Please try again.";

            // Devices below Lollipop (API 21) get a different dialog style.
            var alertBuilder = Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop
                ? new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle)
                : new AlertDialog.Builder(Activity, Resource.Style.MyPayAlertDialog);

            alertBuilder.SetView(dialogView);

            alertBuilder.SetPositiveButton(Resource.String.Ok, (sender, args) =>
            {
                // FragmentRegistry chooses the screen to go back to and its title, and that screen
                // replaces this one.
                _fragmentToShow = FragmentRegistry.GetBackFragmentToShow(this, out string title);
                alertBuilder.Dispose();
                ShowFragmentView(_fragmentToShow, title);
            });

            // The dialog cannot be cancelled, so OK, which navigates away, is the only way to
            // leave it.
            alertBuilder.SetCancelable(false);
            alertBuilder.Show();
        }
    }
}
