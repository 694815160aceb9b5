using System;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using MyPay.AndroidApp.Controls.LeaveRequest;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// The manager's leave list: the direct reportees' requests (and those of a manager the user
    /// is a proxy for) in the Pending, Approved and Withdrawn pages, where pending leave is
    /// approved or withdrawn.
    /// </summary>
    public class ApproveLeaveFragment : BaseLeaveFragment, Toolbar.IOnMenuItemClickListener
    {
        protected override bool IsMyLeave => false;

        /// <summary>
        /// Set while the list is reloaded for a new date range, so that the shared lists of the
        /// earlier range are cleared before the new pages fill them.
        /// </summary>
        public static bool IsSearch { get; set; }

        public static IMenuItem ShareMenuItem { get; set; }

        public ApproveLeaveFragment()
        {
            Title = "APPROVE LEAVE";
        }

        public override void OnResume()
        {
            base.OnResume();
            SetupMenuForToolbar(Resource.Menu.approveLeave_actionmenu);
        }

        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            ShareMenuItem = MyPaySupportActionBar.Menu.FindItem(Resource.Id.action_share).SetEnabled(false);
            MyPaySupportActionBar.SetOnMenuItemClickListener(this);
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_share)
            {
                ShareLeaveRequest();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.LeavePage, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            ShowProgressDialog("Loading data...");
            IsSearch = false;
            Leave.GetReporteeLeaveRequests(SetupFirstLeavePageFragments, HandleException,
                DateRangeHelper.GetDefaultStartDate(false), DateRangeHelper.GetDefaultEndDate(false));

            LeavePageFragment.PendingLeaveRequests.Clear();
            LeavePageFragment.ApprovedLeaveRequests.Clear();
            LeavePageFragment.WithdrawnLeaveRequests.Clear();

            return _view;
        }

        private void ShareLeaveRequest()
        {
            BaseActivity.SendGAEvent(new GAEvent
            {
                Action = GAEventAction.Click,
                Category = GAEventCategory.ShareLeaveRequest,
                Label = GAConstants.ShareLeaveRequestLabel
            });

            new LeaveRequestShare(this).ShareLeaveRequest(false);
        }

        protected override void OnDateSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
        {
            base.OnDateSelected(startDay, startMonth, startYear, endDay, endMonth, endYear);

            ShowProgressDialog("Loading data...");
            IsSearch = true;
            Leave.GetReporteeLeaveRequests(SetupLeavePageFragments, HandleException,
                new DateTime(startYear, startMonth + 1, startDay), new DateTime(endYear, endMonth + 1, endDay));
        }
    }
}
