/*
 * Shows leave requests as pending, approved and withdrawn pages in a tabbed ViewPager, with a
 * From/To label that opens a date range picker. A subclass loads the data and calls
 * SetupFirstLeavePageFragments, which also sets the default range, or calls
 * SetupLeavePageFragments later; both rebuild the pages and restore the selected tab. Each tab
 * change is stored in HomeActivity.CurrentTabPosition and toggles a share item, MyLeaveFragment's
 * or ApproveLeaveFragment's as chosen by IsMyLeave, based on LeavePageFragment's static request
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using MyPay.AndroidApp.Controls.LeaveRequest;
using MyPay.AndroidApp.Fragments.Dialogs;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.ServiceAccessLayer;

namespace MyPay.AndroidApp.Fragments
{
    public abstract class BaseLeaveFragment : BaseFragment, IOnDateRangeSelectedListener, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// OnCreateView reads this right after base.OnCreateView, so by then it must already hold
        /// the inflated layout with the pager, tabs and date label.
        /// </summary>
        protected View _view;
        protected ViewPager _viewPager;
        protected TextView _tvFromToDate;

        protected List<string> ListLeaveData { get; set; }

        protected abstract bool IsMyLeave { get; }

        DateTime _startDate;
        DateTime _endDate;

        int _selectedTab;
        const int PENDING = 0;
        const int APPROVED = 1;
        const int WITHDRAWN = 2;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _viewPager = _view.FindViewById<ViewPager>(Resource.Id.leaverequest_viewpager);

            // A tab passed in the fragment arguments wins; otherwise the last tab recorded in
            // HomeActivity is reopened, so returning to the screen keeps the user's tab.
            if (Arguments != null && Arguments.ContainsKey("LeaveDetailsTab"))
            {
                _selectedTab = Arguments.GetInt("LeaveDetailsTab");
            }
            else
            {
                _selectedTab = HomeActivity.CurrentTabPosition;
            }

            _tvFromToDate = _view.FindViewById<TextView>(Resource.Id.textview_from_to_date);
            SetupLeaveStatusViewPagerIndicator();

            ViewCompat.SetElevation(MyPaySupportActionBar, 0);

            _tvFromToDate.Click += (sender, e) =>
            {
                DateRangePickerDialogFragment.NewInstance(this, _startDate, _endDate).Show(Activity.SupportFragmentManager, null);
            };

            return _view;
        }

        void SetupLeaveStatusViewPagerIndicator()
        {
            // There are three pages, so a limit of 3 keeps every page alive instead of recreating
            // the ones scrolled away from.
            _viewPager.OffscreenPageLimit = 3;
        }

        protected void SetupLeavePageFragments(IList<LeaveRequestData> listLeaveRequestData)
        {
            HideProgressDialog();

            // All is also true for an empty list, so both no data and only empty groups end here
            // with an alert. The current pages stay in place and search mode ends.
            if (listLeaveRequestData.All(x => x.LeaveRequests.Count == 0))
            {
                ShowAlertDialog("There are no Leave Requests in selected date range.", null);
                ApproveLeaveFragment.IsSearch = false;
                return;
            }

            if (ApproveLeaveFragment.IsSearch)
            {
                // The shared static collections are emptied only after a search;
                // ChangeStatusShareButton reads them to decide the share state.
                LeavePageFragment.PendingLeaveRequests.Clear();
                LeavePageFragment.ApprovedLeaveRequests.Clear();
                LeavePageFragment.WithdrawnLeaveRequests.Clear();
            }

            _viewPager.Adapter = null;

            // The three pages must stay in this order, because the PENDING, APPROVED and WITHDRAWN
            // constants and _selectedTab use these positions.
            var pendingLeaveFragment = LeavePageFragment.CreateLeavePageFragment(listLeaveRequestData, LeaveStatus.Pending.ToString(), IsMyLeave);
            var approvedLeaveFragment = LeavePageFragment.CreateLeavePageFragment(listLeaveRequestData, LeaveStatus.Approved.ToString(), IsMyLeave);
            var withdrawnLeaveFragment = LeavePageFragment.CreateLeavePageFragment(listLeaveRequestData, LeaveStatus.Withdrawn.ToString(), IsMyLeave);

            _viewPager.Adapter = new LeaveFragmentPagerAdapter(ChildFragmentManager, new Fragment[]
            {
                pendingLeaveFragment,
                approvedLeaveFragment,
                withdrawnLeaveFragment
            });

            var tabLayout = _view.FindViewById<TabLayout>(Resource.Id.tablayout_approveleaveviewpager);
            tabLayout.SetupWithViewPager(_viewPager);

            _viewPager.AddOnPageChangeListener(this);
            _viewPager.CurrentItem = _selectedTab;
            // The pager does not fire OnPageSelected for its initial item, so the tab shown is
            // stored here too, for the share button and the share it sends.
            HomeActivity.CurrentTabPosition = _selectedTab;
            ChangeStatusShareButton(IsMyLeave, _selectedTab);
        }

        protected void SetupFirstLeavePageFragments(IList<LeaveRequestData> listLeaveRequestData)
        {
            DateRangeHelper.GetDateRangeDefaultDates(listLeaveRequestData, out _startDate, out _endDate);
            _tvFromToDate.Text = $"From {_startDate.ToString("d MMM yyyy")} to {_endDate.ToString("d MMM yyyy")}";
            SetupLeavePageFragments(listLeaveRequestData);
        }

        protected virtual void OnDateSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
        {
            // Months arrive zero-based, so 1 is added: startDay 5 with startMonth 0 becomes 5
            // January, and the label shows "5 Jan" followed by the year. Only the range and the
            // label change here; subclasses can override this to act on the new range.
            _startDate = new DateTime(startYear, startMonth + 1, startDay);
            _endDate = new DateTime(endYear, endMonth + 1, endDay);
            _tvFromToDate.Text = $"From {_startDate.ToString("d MMM yyyy")} to {_endDate.ToString("d MMM yyyy")}";
        }

        void IOnDateRangeSelectedListener.OnDateRangeSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
        {
            // The interface method is explicit and forwards to the virtual method, so subclasses
            // can hook date selection without reimplementing the interface.
            OnDateSelected(startDay, startMonth, startYear, endDay, endMonth, endYear);
        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageSelected(int position)
        {
            HomeActivity.CurrentTabPosition = position;
            _selectedTab = position;
            ChangeStatusShareButton(IsMyLeave, _selectedTab);
        }

        void ChangeStatusShareButton(bool isMyLeave, int currentTabPosition)
        {
            if (isMyLeave)
            {
                // For own leave, each collection's first entry holds the requests of that status;
                // the share item is disabled when that entry is empty for the tab shown.
                if (((currentTabPosition == PENDING) && LeavePageFragment.PendingLeaveRequests.First().Value.Count == 0)
                    || (currentTabPosition == APPROVED) && LeavePageFragment.ApprovedLeaveRequests.First().Value.Count == 0
                    || ((currentTabPosition == WITHDRAWN) && LeavePageFragment.WithdrawnLeaveRequests.First().Value.Count == 0))
                {
                    MyLeaveFragment.ShareMenuItem.SetEnabled(false);
                    return;
                }

                MyLeaveFragment.ShareMenuItem.SetEnabled(true);
                return;
            }

            // For approvals, the share item is disabled when the shown tab's collection has no
            // entries at all.
            if (((currentTabPosition == PENDING) && LeavePageFragment.PendingLeaveRequests.Count == 0)
                || (currentTabPosition == APPROVED) && LeavePageFragment.ApprovedLeaveRequests.Count == 0
                || ((currentTabPosition == WITHDRAWN) && LeavePageFragment.WithdrawnLeaveRequests.Count == 0))
            {
                ApproveLeaveFragment.ShareMenuItem.SetEnabled(false);
                return;
            }
            ApproveLeaveFragment.ShareMenuItem.SetEnabled(true);
        }
    }
}
