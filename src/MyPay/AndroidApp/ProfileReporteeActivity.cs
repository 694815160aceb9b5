/*
 * Shows the read-only profile of one reportee and lets the user switch to another reportee through
 * a selection dialog. OnCreate reads the template, person and name from the launching intent and
 * starts an asynchronous profile fetch, and CreateProfileView builds the expandable profile layout
 * when the data arrives. Choosing someone in the dialog sets _checkSelect, so later loads keep the
 * chosen person id instead of rereading the intent, while the template id stays the same. The
 * static ReadOnly flag is raised on create and lowered on pause.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using MyPay.AndroidApp.Controls.MyProfile;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Model.ReporteeProfile;
using System;
using Android.Text;
using MyPay.Common;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MyPay.AndroidApp
{
    [Activity(Label = "ProfileReporteeActivity", Exported = false, WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/MyPayTheme")]
    public class ProfileReporteeActivity : BaseActivity
    {
        private LinearLayout _rootViewReportee;
        private ScrollView _scrollViewReportee;
        private Button _btnReporteeDetail;
        private ArrayAdapter _autoAdapter;
        private ProfileExpandableLayout _profileExpandableLayout;

        private Toolbar _toolbarReportee;

        /// <summary>
        /// Static, so it is shared by every instance and can be read without a reference to this
        /// activity. It is set to true in OnCreate and to false in OnPause, and nothing here sets
        /// it back to true on resume.
        /// </summary>
        public static bool ReadOnly { get; set; }

        /// <summary>
        /// Stays false until a reportee is picked from the dialog. After that, GetDataForUI stops
        /// taking the person id from the intent.
        /// </summary>
        bool _checkSelect;
        ReporteeShowDialog _reporteeShow;
        string _templateId, _personId, _nameReportee;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ProfileReporteeView);

            AddControls();

            // The dialog stays open until CreateProfileView hides it when the profile data
            // arrives.
            ShowProgressDialog("Loading data...");

            ReadOnly = true;

            GetDataForUI();

            GetDataAutoComplete();

            _btnReporteeDetail.Click += OnReportClick;

            SetSupportActionBar(_toolbarReportee);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _toolbarReportee.SetNavigationIcon(Resource.Drawable.arrow_left);
            
            // The title comes from the intent extra and is applied after the toolbar becomes the
            // action bar.
            Title = _nameReportee;
        }
        
        private void AddControls()
        {
            _rootViewReportee = FindViewById<LinearLayout>(Resource.Id.profileRootController);
            _scrollViewReportee = FindViewById<ScrollView>(Resource.Id.profileScroll);
            _btnReporteeDetail = FindViewById<Button>(Resource.Id.btnReporteeDetail);
            _toolbarReportee = FindViewById<Toolbar>(Resource.Id.myProfileReporteeToolbar);
            _toolbarReportee.SetTitleTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.white)));
        }

        private void GetDataForUI()
        {
            if (!_checkSelect)
            {
                _templateId = Intent.GetStringExtra("TemplateId") ?? string.Empty;

                _personId = Intent.GetStringExtra("PersonId") ?? string.Empty;

                _nameReportee = Intent.GetStringExtra("NameReportee") ?? string.Empty;
            }

            // Both ids must be numeric strings for int.Parse. The result arrives later through
            // CreateProfileView, and errors are passed to HandleException.
            Profile.GetPersonalProfile(int.Parse(_templateId), int.Parse(_personId), DateTime.Today, CreateProfileView, HandleException);
        }

        private void CreateProfileView(MyPay.Common.Model.HR.FormViewModel formViewModel)
        {
            var editProfileData = new EditProfileDataHelper(formViewModel);

            HideProgressDialog();
            
            _profileExpandableLayout = new ProfileExpandableLayout(this, editProfileData, _rootViewReportee, _scrollViewReportee);
            // The button for switching reportees appears only after a profile has loaded.
            _btnReporteeDetail.Visibility = ViewStates.Visible;
        }
        
        private void OnReportClick(object sender, EventArgs e)
        {
            // The dialog receives the same reportee list that fed the autocomplete adapter, so its
            // suggestions and its selectable people come from one source.
            _reporteeShow = new ReporteeShowDialog(this, _autoAdapter, MyProfileFragment.ListEmployeeReportee);
            _reporteeShow.ShowDialog((result) => {
                if (result)
                {
                    _checkSelect = true;
                    // Only the person id is replaced, so the next fetch still uses the template id
                    // from the intent.
                    _personId = _reporteeShow.PersonId;
                    UpdateContentProfile(_reporteeShow.NameReportee);
                }
            });
        }

        private void GetDataAutoComplete()
        {
            // Each reportee object is turned into its display text with Convert.ToString for the
            // dropdown.
            _autoAdapter = new AutoReporteeAdapter(this, Android.Resource.Layout.SimpleDropDownItem1Line, MyProfileFragment.ListEmployeeReportee.ConvertAll(x => Convert.ToString(x)));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // Returning to this activity after it was stopped hands control to BaseActivity's
            // NavigateToLogin instead of showing the old profile again.
            NavigateToLogin(null);
        }

        protected override void OnPause()
        {
            base.OnPause();
            ReadOnly = false;
        }

        void UpdateContentProfile(string title)
        {
            ShowProgressDialog("Loading data...");

            // The old profile views must be removed first, or the new layout would be added
            // alongside them.
            _rootViewReportee.RemoveAllViews();

            Title = title;

            GetDataForUI();
        }
    }
}
