/*
 * A fragment that shows the user's own leave requests and lets them add or share a request. When
 * its view is created, it hides the add button, shows a progress dialog and asks
 * Leave.GetMyLeaveRequests for the default date range, with SetupFirstLeavePageFragments as the
 * callback. On resume it rebuilds the toolbar menu, disables the share item and routes menu clicks
 * back to this fragment. Picking a new range in OnDateSelected reloads the requests and passes
 * them to SetupLeavePageFragments.
 */
using System;
using Android.OS;
using Android.Views;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using AndroidX.AppCompat.Widget;
using MyPay.AndroidApp.Controls.LeaveRequest;

namespace MyPay.AndroidApp.Fragments
{
	public class MyLeaveFragment : BaseLeaveFragment, Toolbar.IOnMenuItemClickListener
	{
		/// <summary>
		/// The button is set to Gone when the view is created. A click sends an analytics event and
		/// then opens a new leave request.
		/// </summary>
		Google.Android.Material.FloatingActionButton.FloatingActionButton _addLeaveFab;

		#region ElementOnToolbar
		/// <summary>
		/// Used to determine whether my leave or someone's leave.
		/// </summary>
		protected override bool IsMyLeave => true;
		/// <summary>
		/// Static, so it holds the share item of the most recent toolbar setup and is shared by
		/// every instance.
		/// </summary>
		public static IMenuItem ShareMenuItem { get; set; }

		#endregion

		#region Constructors
		public MyLeaveFragment() : base()
		{
			this.Title = "MY LEAVE";
		}
		#endregion

		#region LifeCycles
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnResume()
		{
			base.OnResume();
			// Runs on every resume, so the share item is disabled again each time the fragment
			// comes back.
			SetupMenuForToolbar(Resource.Menu.addLeave_actionmenu);		
		}

		protected override void SetupMenuForToolbar(int? resId)
		{
			base.SetupMenuForToolbar(resId);
			// SetEnabled returns the item itself, so the stored reference is the share item,
			// already disabled.
			ShareMenuItem = MyPaySupportActionBar.Menu.FindItem(Resource.Id.action_share).SetEnabled(false);
			MyPaySupportActionBar.SetOnMenuItemClickListener(this);
		}
		#endregion

		#region Actions
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.addLeave_actionmenu, menu);
		}

		public bool OnMenuItemClick(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_add_leave:
					UpdateFragmentForLeaveRequest();
					return true;
				case Resource.Id.action_share:
					ShareLeaveResquest();
					return true;
			}
			// Ids other than add and share go to the base options handler.
			return base.OnOptionsItemSelected(item);
		}
		#endregion

		#region Views
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null parent, so layout parameters from the container are not applied
            // to the root view.
            _view = inflater.Inflate(Resource.Layout.LeavePage, null);
			base.OnCreateView(inflater, container, savedInstanceState);

			_addLeaveFab = _view.FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.addLeaveFloatingActionButton);
			_addLeaveFab.Visibility = ViewStates.Gone;
            _addLeaveFab.Click += (sender, e) =>
            {
				//Google Analytics
				BaseActivity.SendGAEvent(new GAEvent()
				{
					Action = GAEventAction.Add,
					Category = GAEventCategory.LeaveRequest,
					Label = "Add New Leave"
				});

                UpdateFragmentForLeaveRequest();
            };

            // The progress dialog stays up while the request runs. SetupFirstLeavePageFragments or
            // HandleException receives the outcome.
            ShowProgressDialog("Loading data...");

			var startDate = DateRangeHelper.GetDefaultStartDate(false);
			var endDate = DateRangeHelper.GetDefaultEndDate(false);

			//Load data on load up
			Leave.GetMyLeaveRequests(SetupFirstLeavePageFragments, HandleException, startDate, endDate);

			// These shared lists are emptied each time the view is created, right after the
			// request is started.
			LeavePageFragment.PendingLeaveRequests.Clear();
			LeavePageFragment.ApprovedLeaveRequests.Clear();
			LeavePageFragment.WithdrawnLeaveRequests.Clear();
        
            return _view;
        }
		#endregion

		#region HelperMethods
		/// <summary>
		/// Updates the fragment layout for leaving request.
		/// </summary>
		public void UpdateFragmentForLeaveRequest()
		{
			// When the host activity is not a HomeActivity, nothing happens.
			var homeActivity = Activity as HomeActivity;
			if (homeActivity != null)
			{
				//Load leave request
				homeActivity.ShowLeaveRequestFragment(MyPayLeaveRequest.NewLeaveRequest(null), true, true);
			}
		}

		public void ShareLeaveResquest()
		{
			//Google Analytics
			var analyticsEvent = new GAEvent()
			{
				Action = GAEventAction.Click,
				Category = GAEventCategory.ShareLeaveRequest,
				Label = "Share Leave Request"
			};
			BaseActivity.SendGAEvent(analyticsEvent);

			new LeaveRequestShare(this).ShareLeaveRequest(true);
		}
		#endregion

		#region LeaveCycle
		protected override void OnDateSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
		{
			base.OnDateSelected(startDay, startMonth, startYear, endDay, endMonth, endYear);

			//convert to datetime
			DateTime startDate = new DateTime(startYear, startMonth + 1, startDay);
			DateTime endDate = new DateTime(endYear, endMonth + 1, endDay);

			ShowProgressDialog("Loading data...");
			// Reloads use SetupLeavePageFragments rather than the first-load callback.
			Leave.GetMyLeaveRequests(SetupLeavePageFragments, HandleException, startDate, endDate);
		}
		#endregion
	}
}
