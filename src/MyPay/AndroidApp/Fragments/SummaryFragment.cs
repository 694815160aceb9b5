/*
 * Shows the pay summary: a wheel of days until the next pay date, the date itself, and buttons
 * that ask HomeActivity to open the payslip or payroll setup screens. The data arrives as a JSON
 * SummaryInfo string in the fragment arguments or, when there are none, in the saved state, and
 * OnSaveInstanceState writes it back under the same keys. A flag read the same way decides whether
 * the toolbar carries a balances menu, whose item sends an analytics event and opens leave
 * balances with the stored JSON.
 */
using System;
using MyPay.AndroidApp.CustomControls;
using MyPay.Common.Model.Summary;
using Android.Widget;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Newtonsoft.Json;
using MyPay.AndroidApp.Helper;
using MyPay.Core.BusinessLayer.GoogleAnalytics;

namespace MyPay.AndroidApp.Fragments
{
    public class SummaryFragment : BaseFragment, Toolbar.IOnMenuItemClickListener
    {
        private View _paydayView;
        private WheelView _wheelView;
        private SummaryInfo _summaryInfo;
        /// <summary>
        /// Kept beside _summaryInfo because the leave balances screen takes the JSON string rather
        /// than the object.
        /// </summary>
        private string _serialisedSummaryInfo;

        /// <summary>
        /// True only when the arguments or saved state say so; it gates the toolbar menu.
        /// </summary>
        private bool _showLeaveBalancesButton = false;

        public SummaryFragment()
        {
            Title = "PAY";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _paydayView = inflater.Inflate(Resource.Layout.tabPaySummary, null);

			// Arguments win: saved state is read only when there are no arguments at all.
			if (Arguments != null)
			{
				if (Arguments.ContainsKey("SummaryInfo"))
				{
					_serialisedSummaryInfo = Arguments.GetString ("SummaryInfo");
					_summaryInfo = JsonConvert.DeserializeObject<SummaryInfo> (_serialisedSummaryInfo);
				}

				if (Arguments.ContainsKey ("ShowLeaveBalancesOnPayDayScreen"))
				{
					_showLeaveBalancesButton = Arguments.GetBoolean ("ShowLeaveBalancesOnPayDayScreen");
				}
			}
			else if (savedInstanceState != null)
			{
				if (savedInstanceState.ContainsKey("SummaryInfo"))
				{
					_serialisedSummaryInfo = savedInstanceState.GetString ("SummaryInfo");
					_summaryInfo = JsonConvert.DeserializeObject<SummaryInfo> (_serialisedSummaryInfo);
				}

				if (savedInstanceState.ContainsKey ("ShowLeaveBalancesOnPayDayScreen"))
				{
					_showLeaveBalancesButton = savedInstanceState.GetBoolean ("ShowLeaveBalancesOnPayDayScreen");
				}
			}

			if (_showLeaveBalancesButton)
			{
				SetupMenuForToolbar (Resource.Menu.balances_only);
			}

            // With no summary data, the layout is returned without values or button handlers.
            CreateSummaryView(_summaryInfo);
            return _paydayView;
        }

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			// The flag is always saved; the summary is saved only if present, serialised again
			// from the object rather than from the stored string, and OnCreateView reads it back
			// into both fields.
			outState.PutBoolean ("ShowLeaveBalancesOnPayDayScreen", _showLeaveBalancesButton);
			if (_summaryInfo != null)
			{
				outState.PutString ("SummaryInfo", JsonConvert.SerializeObject (_summaryInfo));
			}
		}

        private void CreateSummaryView(SummaryInfo summaryInfo)
        {
            if (summaryInfo == null) return;

            _wheelView = _paydayView.FindViewById<WheelView>(Resource.Id.wheelView);
            var nextPayDateInfo = summaryInfo.NextPayDateInfo;
            // The wheel gets the pay-frequency label, the number of days in the period and the
            // days remaining, in that order.
            _wheelView.SetDays(nextPayDateInfo.GetPayFrequencyDisplay(), nextPayDateInfo.GetDaysInPeriod(), nextPayDateInfo.GetDaysRemaining());

            var nextPayDateTextView = _paydayView.FindViewById<TextView>(Resource.Id.NextPayDateTextView);
            nextPayDateTextView.Text = nextPayDateInfo.NextDCDate.ToString("dd MMMMM yyyy");

            // On pay day the heading text is replaced; on other days the layout's own text stays.
            if (nextPayDateInfo.GetDaysRemaining() == 0)
            {
                _paydayView.FindViewById<TextView>(Resource.Id.daysToPay).Text = "TODAY IS YOUR";
            }

            var viewLastPayslipButton = _paydayView.FindViewById<Button>(Resource.Id.viewLastPayslipButton);
            // Handlers are attached each time the view is created, on the buttons of the newly
            // inflated layout.
            viewLastPayslipButton.Click += (sender, e) => 
            {
                // The analytics event is labelled with the button's text and is sent before
                // navigating.
                BaseActivity.SendGAEvent(new GAEvent()
                { 
                    Category = GAEventCategory.Payslip,
                    Action = GAEventAction.Click,
                    Label = viewLastPayslipButton.Text
                });
                GoToViewLastPayslip();
            };

            var changePayrollSetupButton = _paydayView.FindViewById<Button>(Resource.Id.changePayrollSetupButton);
            changePayrollSetupButton.Click += (sender, e) => { 
            	GoToViewPayrollSetup(); 
			};

            _wheelView.StartAnimation();
        }

        private void GoToViewPayrollSetup()
        {
            // Does nothing when the fragment is hosted by any other activity.
            HomeActivity homeActivity = Activity as HomeActivity;
            if (homeActivity != null)
                homeActivity.ShowPayrollSetupFragment(null);
        }

        private void GoToViewLastPayslip()
        {
            HomeActivity homeActivity = Activity as HomeActivity;
            if (homeActivity != null)
                homeActivity.ShowPayslipFragment(null);
        }

		#region Android Override Methods

		/// <summary>
		/// Inflates the balances menu whatever the flag says.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.balances_only, menu);
		}			

		protected override void SetupMenuForToolbar(int? resId)
		{
			// The flag is checked here, so callers such as Update and OnCreateView can call this
			// unconditionally.
			if (_showLeaveBalancesButton)
			{
				base.SetupMenuForToolbar (resId);

				this.MyPaySupportActionBar.SetOnMenuItemClickListener (this);
			}
		}

		/// <summary>
		/// Runs when the page becomes current: the pager has cleared the toolbar menu, so the
		/// balances menu is set up again.
		/// </summary>
		public override bool Update()
		{
			SetupMenuForToolbar (Resource.Menu.balances_only);
			// Returns whether the balances menu was set up.
			return _showLeaveBalancesButton;
		}

		#endregion Android Override Methods

		#region Toolbar.IOnMenuItemClickListener

		public bool OnMenuItemClick(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_balances:

					BaseActivity.SendGAEvent(new GAEvent()
                    { 
                        Action = GAEventAction.Click,
                        Category = GAEventCategory.Balances,
                        Label = item.TitleFormatted.ToString()
                    });
					// Passes the stored JSON string, as received or restored.
					LeaveBalanceHelper.ShowLeaveBalances (this, _serialisedSummaryInfo);

					return true;
			}

			// Other items fall back to the base class's options-item handling.
			return base.OnOptionsItemSelected (item);
		}

		#endregion
    }
}
