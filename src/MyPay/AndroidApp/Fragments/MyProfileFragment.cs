/*
 * Shows an editable personal profile form and lets a user with the right access open a reportee's
 * profile. Creating the view starts two requests with the same form template id: the form result
 * builds a ProfileExpandableLayout, and the reportee list fills a static list and a dropdown
 * adapter. Edits reported by the layout set HasChange and enable the toolbar save item. Saving
 * validates through the layout, posts its SaveViewModel, then clears the flag and resets the
 * model. Picking a reportee starts ProfileReporteeActivity with extras keyed by MyPayArgument
 * constants.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Controls.MyProfile;
using MyPay.Core;
using MyPay.Core.ServiceAccessLayer.API;
using MyPay.Core.BusinessLayer.Model.ReporteeProfile;
using ProfileAPI = MyPay.Core.API.Profile;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.HR;
using AndroidX.AppCompat.Widget;

namespace MyPay.AndroidApp.Fragments
{
    public class MyProfileFragment : BaseFragment, Toolbar.IOnMenuItemClickListener
    {
        /// <summary>
        /// The list is static, so it is shared by every instance of this fragment and outlives
        /// them; it stays null until a non-null reportee list arrives.
        /// </summary>
        public static List<EmployeeReportee> ListEmployeeReportee { get; set; }
        private View _view;
        private LinearLayout _rootView;
        private ScrollView _scrollView;
        private Button _btnReportee;
        private ArrayAdapter _autoAdapter;
        private IMenuItem _saveMenuItem;
        private ProfileExpandableLayout _profileExpandableLayout;
        /// <summary>
        /// Set when the layout reports an edit and cleared after a save; it sets whether the save
        /// item is enabled and whether leaving the screen asks to save first.
        /// </summary>
        private bool _hasChange;
        private string _personId;
        private string _nameReportee;
        private ReporteeShowDialog _reporteeShow;

        public bool HasChange
        {
            set => _hasChange = value;
            get => _hasChange;
        }

        public MyProfileFragment()
        {
            Title = "EMPLOYEE INFO";
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _view = inflater.Inflate(Resource.Layout.profile_tab_view, null);
            _rootView = _view.FindViewById<LinearLayout>(Resource.Id.layoutExpandable);
            _scrollView = _view.FindViewById<ScrollView>(Resource.Id.scrollViewProfile);
            _btnReportee = _view.FindViewById<Button>(Resource.Id.buttonReportee);
            ShowProgressDialog("Loading data...");
            // Both requests run under a single progress dialog, and each callback hides it, so the
            // first result to return closes the dialog.
            ProfileAPI.GetPersonalProfile(MyPayApplication.MyPayAccessInfo.PersonalDetailsFormTemplateId, 0, DateTime.Today, CreateProfileView, HandleExceptionNoAlert);
            ReporteeProfile.GetListEmployeeReportee(MyPayApplication.MyPayAccessInfo.PersonalDetailsFormTemplateId,
                1, SaveListEmployeeReportee, HandleExceptionNoAlert);
            _btnReportee.Click += OnReporteeClick;
            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Set on every resume, as the toolbar is cleared when the screen stops.
            SetupMenuForToolbar(Resource.Menu.menu_save);
        }

        void SaveListEmployeeReportee(IList<EmployeeReportee> listEmployeeReportee)
        {
            // On a null list nothing is stored, but the progress dialog is still hidden.
            if (listEmployeeReportee.IsNotNullValue())
            {
                ListEmployeeReportee = new List<EmployeeReportee>(listEmployeeReportee);
                _autoAdapter = new AutoReporteeAdapter(Activity, Android.Resource.Layout.SimpleDropDownItem1Line,
                    ListEmployeeReportee.ConvertAll(x => Convert.ToString(x)));
            }
            HideProgressDialog();
        }

        void OnReporteeClick(object sender, EventArgs e)
        {
            _reporteeShow = new ReporteeShowDialog(Activity, _autoAdapter, ListEmployeeReportee);
            // On a true result, the dialog's PersonId and NameReportee are copied into fields, and
            // UpdateContentFragment then reads those fields.
            _reporteeShow.ShowDialog(result =>
            {
                if (result)
                {
                    _personId = _reporteeShow.PersonId;
                    _nameReportee = _reporteeShow.NameReportee;
                    UpdateContentFragment(_nameReportee);
                }
            });
        }

        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            // The save item starts enabled only if edits are pending, so after a resume it is
            // still usable when there are unsaved edits; this fragment handles its own toolbar
            // clicks.
            _saveMenuItem = MyPaySupportActionBar.Menu.FindItem(Resource.Id.action_save).SetEnabled(HasChange);
            MyPaySupportActionBar.SetOnMenuItemClickListener(this);
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            var resId = item.ItemId;
            HideKeyboard();
            // The enabled check makes a tap on a disabled save item do nothing, and validation
            // runs before any progress dialog is shown.
            if (resId == Resource.Id.action_save && _saveMenuItem.IsEnabled)
            {
                Activity.CurrentFocus?.ClearFocus();
                OnSaveButtonPressed(result =>
                {
                    if (result)
                    {
                        ShowProgressDialog("Saving ...");
                        SaveProfileData();
                    }
                    else
                    {
                        new AlertDialog.Builder(Activity)
                            .SetMessage("There were validation errors when attempting to save your profile.  Please correct them and try again")
                            .SetNegativeButton(Resource.String.ok, (sender, args) => { }).Create().Show();
                    }
                });
            }

            // Every item, including save, is also passed to the base options handler, and that
            // handler's result is returned.
            return base.OnOptionsItemSelected(item);
        }

        public void OnSaveButtonPressed(Action<bool> isAllowedToSave)
        {
            // Focus is taken off the current field before the layout validates and answers through
            // the callback.
            _scrollView.RequestFocus();
            _profileExpandableLayout.OnSaveButtonPressed(isAllowedToSave);
        }

        void OnDataChangeEventHandler(object sender, ProfileExpandableLayout.OnProfileDataChangeEvent e)
        {
            if (e.HasChange)
            {
                HasChange = true;
                // Only a true flag changes state; a false event never disables the save item,
                // which is turned off only in SaveProfileSuccess.
                _saveMenuItem.SetEnabled(true);
            }
        }

        void SaveProfileData()
        {
            // With no form values there is nothing to send, so the success path runs at once and
            // clears the flag without a request.
            if (_profileExpandableLayout.SaveViewModel.formValues == null)
            {
                SaveProfileSuccess(string.Empty);
            }
            else
            {
                _profileExpandableLayout.SaveViewModel.relevantDate = DateTime.Today;
                ProfileAPI.SavePersonalProfile(MyPayApplication.MyPayAccessInfo.PersonalDetailsFormTemplateId, 0,
                    _profileExpandableLayout.SaveViewModel, SaveProfileSuccess, HandleException);
            }
        }

        void SaveProfileSuccess(string result)
        {
            HasChange = false;
            _saveMenuItem.SetEnabled(HasChange);
            // A fresh SaveViewModel replaces the one just saved, so its values are not carried
            // into the next save.
            _profileExpandableLayout.SaveViewModel = new SaveViewModel();
            HideProgressDialog();
            Toast.MakeText(Activity, "Saved successfully", ToastLength.Long)?.Show();
        }

        void CreateProfileView(FormViewModel formViewModel)
        {
            var helper = new EditProfileDataHelper(formViewModel);
            _profileExpandableLayout = new ProfileExpandableLayout(Activity, helper, _rootView, _scrollView);
            _profileExpandableLayout.OnDataChange += OnDataChangeEventHandler;
            // The reportee button is shown only for users with access to reportee details;
            // otherwise it keeps the visibility set in the layout.
            if (MyPayApplication.MyPayAccessInfo.HasAccessToViewReporteePersonalDetails)
                _btnReportee.Visibility = ViewStates.Visible;

            HideProgressDialog();
        }

        public void OnExitScreen(Action<bool> callback)
        {
            Activity.CurrentFocus?.ClearFocus();
            _scrollView.RequestFocus();
            // With pending edits the user must choose: Cancel stays (false), No leaves without
            // saving (true), and Yes calls back true right after starting the save, without
            // waiting for its result; the back button and outside taps cannot close the prompt.
            if (HasChange)
            {
                new AlertDialog.Builder(Activity)
                    .SetMessage("Any unsaved changes will be lost. Would you like to save before continuing?")
                    .SetNegativeButton(Resource.String.cancel, (sender, args) => { callback(false); })
                    .SetNeutralButton(Resource.String.no, (sender, args) => { callback(true); })
                    .SetPositiveButton(Resource.String.yes, (sender, args) =>
                    {
                        SaveProfileData();
                        callback(true);
                    })
                    .SetCancelable(false)
                    .Create().Show();
            }
            else
            {
                callback(true);
            }
        }

        void UpdateContentFragment(string nameReportee)
        {
            var intent = new Intent(Activity, typeof(ProfileReporteeActivity));
            // A static flag on HomeActivity is set before the reportee activity starts, and the
            // template id is sent as a string.
            HomeActivity.BackFromReportee = true;
            intent.PutExtra(MyPayArgument.TemplateId, MyPayApplication.MyPayAccessInfo.PersonalDetailsFormTemplateId.ToString());
            intent.PutExtra(MyPayArgument.PersonId, _personId);
            intent.PutExtra(MyPayArgument.NameReportee, _nameReportee);
            StartActivity(intent);
        }
    }
}
