/*
 * Builds the swipeable home screen: a progress dialog covers loading while the summary info is
 * fetched, and pages are then added to the pager adapter in a fixed order. The order is summary,
 * the leave page (only when annual leave exists), public holidays, then payroll summary, which
 * gives 3 or 4 pages. When there is a leave page, its two extra requests run together, and
 * SetupScreen only runs after they finish. SetupScreen then shows one indicator circle per page,
 * opens the saved landing page and hides the progress dialog. The adapter calls back into
 * UpdateOnPageSelected and UpdateIndicatorContainerBackground, which keep the circles, toolbar
 * menu and payroll date in step with the page shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MyPay.AndroidApp.Controls;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.Shared;
using AndroidX.ViewPager.Widget;
using Newtonsoft.Json;

namespace MyPay.AndroidApp.Fragments
{
    public class LandingPageFragment : BaseFragment
    {
        /// <summary>
        /// The index of each circle matches a pager position, so the list must gain circles in the
        /// same order that pages are added.
        /// </summary>
        private IList<View> _pageControllerCircles;
        /// <summary>
        /// Set once in SummaryInfoCallback; it decides whether the leave page and the third circle
        /// exist, and how positions map to pages.
        /// </summary>
        private bool _isAnnualLeaveAvailable { get; set; }
        private LandingFragmentPagerAdapter _pagerAdapter;
        /// <summary>
        /// Kept so the same serialised summary can be passed to both the summary page and the leave
        /// page.
        /// </summary>
        private string _serialisedSummaryInfo;
        private View _fragmentView;
        private LinearLayout _pageControllerContainer;

        public LandingPageFragment()
        {
            Title = "HOME";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Hidden only at the end of SetupScreen, after every page has been added.
            ShowProgressDialog("Loading data...");
            base.OnCreateView(inflater, container, savedInstanceState);

            _fragmentView = inflater.Inflate(Resource.Layout.viewpager_page, container, false);
            _pagerAdapter = new LandingFragmentPagerAdapter(ChildFragmentManager, _fragmentView.FindViewById<ViewPager>(Resource.Id.landing_fragment_viewpager), UpdateOnPageSelected, UpdateIndicatorContainerBackground, BaseActivity);
            // Only the first two circles are known up front; the circles for the later pages are
            // added in SetupScreen.
            _pageControllerCircles = new List<View>
            {
                _fragmentView.FindViewById(Resource.Id.landing_fragment_pos1),
                _fragmentView.FindViewById(Resource.Id.landing_fragment_pos2)
            };
            _pageControllerContainer =
                _fragmentView.FindViewById<LinearLayout>(Resource.Id.page_controller_container);

            // The result arrives in SummaryInfoCallback and errors go to HandleException; the view
            // is returned before either runs.
            Summary.GetSummaryInfo(true, SummaryInfoCallback, HandleException);
            return _fragmentView;
        }

        private void SummaryInfoCallback(SummaryInfo summaryInfo)
        {
            _serialisedSummaryInfo = JsonConvert.SerializeObject(summaryInfo);

            // A null LeaveSummaries counts as no annual leave, so the leave page is skipped.
            _isAnnualLeaveAvailable = summaryInfo.LeaveSummaries != null && summaryInfo.LeaveSummaries.HasAnnualLeave();

            // The summary page shows leave balances itself only when there is no leave page to
            // show them.
            _pagerAdapter.AddNewPage<SummaryFragment>(new FragmentArgument
            {
                ArgumentName = nameof(SummaryInfo),
                ArgumentValue = _serialisedSummaryInfo
            }, new FragmentArgument { ArgumentName = "ShowLeaveBalancesOnPayDayScreen", ArgumentValue = !_isAnnualLeaveAvailable });

            if (_isAnnualLeaveAvailable)
            {
                var annualLeaveInfoTask = Leave.GetAnnualLeaveInformation(HandleException);
                var availableLeaveTypesTask = Leave.GetAvailableLeaveTypes(HandleException);

                // LeaveWidgetInfoCallback reads the results by index, so this array order (annual
                // leave info first, leave types second) must be kept.
                ApiRequest.ProcessTasks(new Task[] { annualLeaveInfoTask, availableLeaveTypesTask }, LeaveWidgetInfoCallback, HandleException);
            }
            else
            {
                SetupScreen();
            }
        }

        private void LeaveWidgetInfoCallback(Task[] completedTasks)
        {
            // These casts rely on the task order set in SummaryInfoCallback; swapping the tasks
            // there would make them throw.
            var annualLeaveTask = (Task<AnnualLeaveInfo>)completedTasks[0];
            var availableLeaveTypesTask = (Task<IList<LeaveTypeSummary>>)completedTasks[1];

            var annualLeaveInfo = annualLeaveTask.Result;
            var availableLeaveTypes = availableLeaveTypesTask.Result;

            // The leave page gets only the annual and sick leave types; it uses them to decide
            // which of its buttons are active.
            _pagerAdapter.AddNewPage<LeaveSummaryFragment>(new FragmentArgument
            {
                ArgumentName = nameof(SummaryInfo),
                ArgumentValue = _serialisedSummaryInfo
            }, new FragmentArgument
            {
                ArgumentName = nameof(AnnualLeaveInfo),
                ArgumentValue = JsonConvert.SerializeObject(annualLeaveInfo)
            }, new FragmentArgument
            {
                ArgumentName = "AvailableLeaveTypes",
                ArgumentValue = JsonConvert.SerializeObject(availableLeaveTypes
                    .Where(x => MyPayConstants.AnnualLeaveTypeIds.Contains(x.LeaveTypeId) ||
                                MyPayConstants.SickLeaveTypeIds.Contains(x.LeaveTypeId))
                    .ToList())
            });

            SetupScreen();
        }

        private void SetupScreen()
        {
            // Public holidays must come after the optional leave page, and payroll summary must be
            // last, so that page positions match the circle list.
            _pagerAdapter.AddNewPage<PublicHolidayFragment>();

            View fourthCircle;
            if(_isAnnualLeaveAvailable)
            {
                // With leave, the circles are pos1, pos2, pos3 and pos4 (4 pages); without it,
                // pos3 is never made visible or added, so pos4 sits at index 2.
                var thirdCircle = _pageControllerContainer.FindViewById(Resource.Id.landing_fragment_pos3);
                thirdCircle.Visibility = ViewStates.Visible;
                _pageControllerCircles.Add(thirdCircle);
            }

            _pagerAdapter.AddNewPage<PayrollSummaryFragment>();
            fourthCircle = _pageControllerContainer.FindViewById(Resource.Id.landing_fragment_pos4);
            fourthCircle.Visibility = ViewStates.Visible;
            _pageControllerCircles.Add(fourthCircle);
            _pageControllerContainer.Visibility = ViewStates.Visible;
            // Called only after every page has been added.
            _pagerAdapter.SetupViewPager();

            // A page index saved with the leave page shown may be past the last of 3 pages.
            var landingPage = Math.Min(MyPayApplication.PreferredLandingPage, _pageControllerCircles.Count - 1);
            _pagerAdapter.SetCurrentItem(landingPage);
            // The starting circle is marked here directly, because UpdateOnPageSelected only marks
            // circles when the page changes.
            _pageControllerCircles[landingPage].Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.landing_page_fragment_pos_selected);
            HideProgressDialog();
        }

        public void UpdateOnPageSelected(int previousPos, int currentPos)
        {
            // Only the payroll summary page shows its date. The leave page keeps its toolbar menu,
            // and every other page clears it. Without the leave page the later pages move up one.
            var page = !_isAnnualLeaveAvailable && currentPos > 0 ? currentPos + 1 : currentPos;
            if (page != (int)LandingPage.PayrollSummary)
            {
                Activity.FindViewById<TextView>(Resource.Id.payroll_summary_date).Visibility = ViewStates.Gone;
                if(page != (int)LandingPage.Leave)
                {
                    (Activity as HomeActivity)?.MyPaySupportActionBar.Menu?.Clear();
                }
            }
            else
            {
                (Activity as HomeActivity)?.MyPaySupportActionBar.Menu?.Clear();
                Activity.FindViewById<TextView>(Resource.Id.payroll_summary_date).Visibility = ViewStates.Visible;
            }

            // The raw pager position is stored, not the mapped page, which is why SetupScreen caps
            // it against the circle count.
            MyPayApplication.PreferredLandingPage = currentPos;
            // Only currentPos is checked against the list; previousPos is used as given by the
            // pager.
            if(currentPos < _pageControllerCircles.Count)
            {
                _pageControllerCircles[previousPos].Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.landing_page_fragment_pos_default);
                _pageControllerCircles[currentPos].Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.landing_page_fragment_pos_selected);
            }
        }

        /// <summary>
        /// The pager adapter decides which colour to use; this only applies white or the dashboard
        /// bar colour to the indicator strip.
        /// </summary>
        public void UpdateIndicatorContainerBackground(bool isWhiteBackground)
        {
            if (isWhiteBackground)
            {
                _pageControllerContainer.SetBackgroundColor(Color.White);
            }
            else
            {
                _pageControllerContainer.SetBackgroundColor(
                    new Color(ContextCompat.GetColor(Activity, Resource.Color.dashboardColorBar)));
            }
        }
    }
}
