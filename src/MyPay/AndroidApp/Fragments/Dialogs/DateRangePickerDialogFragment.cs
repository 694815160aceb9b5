/*
 * A dialog fragment for choosing a date range. Two DatePickers sit on "Start" and "End" tabs,
 * preloaded with the dates given to NewInstance. A set button dismisses the dialog and passes both
 * picked dates to the registered listener. The dates and the listener are held only in fields set
 * through NewInstance.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    public class DateRangePickerDialogFragment : DialogFragment, View.IOnClickListener
    {
        private IOnDateRangeSelectedListener _onDateRangeSelectedListener;
        private TabHost _tabHost;
        private DatePicker _startDatePicker, _endDatePicker;
        private Button _btnSetDateRange;

        private DateTime _startDate, _endDate;

        /// <summary>
        /// Android's fragment manager recreates fragments through the parameterless constructor;
        /// such an instance has default dates and no listener.
        /// </summary>
        public DateRangePickerDialogFragment() { }

        public DateRangePickerDialogFragment(DateTime start, DateTime end)
        {
            _startDate = start;
            _endDate = end;
        }

        public static DateRangePickerDialogFragment NewInstance(IOnDateRangeSelectedListener callback, DateTime start, DateTime end)
        {
            DateRangePickerDialogFragment fragment = new DateRangePickerDialogFragment(start, end);
            fragment.SetOnDateRangeSelectedListener(callback);
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialog_datepicker_range, container, false);
            // Removes the dialog's title bar; a window feature has to be requested before the
            // window's content is set.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            _tabHost            = view.FindViewById<TabHost>(Resource.Id.tabHost);
            _btnSetDateRange    = view.FindViewById<Button>(Resource.Id.btnSetDateRange);
            _startDatePicker    = view.FindViewById<DatePicker>(Resource.Id.startDatePicker);
            _endDatePicker      = view.FindViewById<DatePicker>(Resource.Id.endDatePicker);

            _btnSetDateRange.SetOnClickListener(this);

            // DatePicker months are zero-based, so DateTime's month is reduced by one: March (3)
            // becomes 2.
            _startDatePicker.UpdateDate(_startDate.Year, _startDate.Month - 1, _startDate.Day);
            _endDatePicker.UpdateDate(_endDate.Year, _endDate.Month - 1, _endDate.Day);
            
            // setup tabs.
            _tabHost.Setup();

            var tabOne = _tabHost.NewTabSpec("start");
            // Each tab shows a view that already exists in the inflated layout, found by its id.
            tabOne.SetContent(Resource.Id.startDateTab);
            tabOne.SetIndicator("Start");

            var tabTwo = _tabHost.NewTabSpec("end");
            tabTwo.SetContent(Resource.Id.endDateTab);
            tabTwo.SetIndicator("End");

            _tabHost.AddTab(tabOne);
            _tabHost.AddTab(tabTwo);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
            {
                return;
            }
            // Lets the window take the size of the tabbed pickers themselves.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public void SetOnDateRangeSelectedListener(IOnDateRangeSelectedListener callback)
        {
            _onDateRangeSelectedListener = callback;
        }

        public void OnClick(View v)
        {
            Dismiss();
            // The pickers' Month is zero-based and is passed on unchanged, so a listener building
            // a DateTime must add one; day and year are as shown.
            _onDateRangeSelectedListener?.OnDateRangeSelected(_startDatePicker.DayOfMonth, _startDatePicker.Month, _startDatePicker.Year, _endDatePicker.DayOfMonth, _endDatePicker.Month, _endDatePicker.Year);
        }
    }
}
