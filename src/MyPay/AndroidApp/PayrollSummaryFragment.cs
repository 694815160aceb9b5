/*
 * Shows payroll earnings and deductions for a date range, starting with the last three months, and
 * reloads when the user picks a new range. Tapping the range text opens
 * DateRangePickerDialogFragment with this fragment as listener; its callback rebuilds the dates,
 * updates the label and requests the summary again. Each successful response sets the total,
 * replaces the deduction list adapter and shows or hides an inline warning.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Fragments.Dialogs;
using MyPay.Core;
using System.Collections.Generic;
using MyPay.AndroidApp.CustomControls;
using Android.Content;
using Android.Runtime;

namespace MyPay.AndroidApp
{
    public class PayrollSummaryFragment : BaseFragment, View.IOnClickListener, IOnDateRangeSelectedListener
    {
        private View _rootView;
        private TextView _tvFromToDate;
        private TextView _tvWarning;
        private LinearLayout _lnWarning;

        /// <summary>
        /// The current range, kept so that the picker dialog opens on it.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;

        public PayrollSummaryFragment(): base()
        {
            Title = "Payroll Summary";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootView = inflater.Inflate(Resource.Layout.payroll_summary_fragment, null);
            _tvFromToDate = _rootView.FindViewById<TextView>(Resource.Id.tv_from_to);
            _lnWarning = _rootView.FindViewById<LinearLayout>(Resource.Id.ln_warning);
            _tvWarning = _rootView.FindViewById<TextView>(Resource.Id.tv_warning);

            // Both ends come from DateTime.Now, so the default range keeps the current time of
            // day, while a picked range starts at midnight.
            _startDate = DateTime.Now.AddMonths(-3);
            _endDate = DateTime.Now;
            // The format gives the day without a leading zero, an abbreviated month name and a
            // four-digit year.
            _tvFromToDate.Text = $"From {_startDate.ToString("d MMM yyyy")} to {_endDate.ToString("d MMM yyyy")}";

            ShowProgressDialog("Loading data...");

            PayrollSummary.GetPayrollSummary(_startDate, _endDate, GetPayrollSummarySuccess, HandleException);

            _tvFromToDate.SetOnClickListener(this);

            return _rootView;
        }

        private void GetPayrollSummarySuccess(PayrollSummaryInfo payrollSummaryInfo)
        {
            HideProgressDialog();

            _rootView.FindViewById<TextView>(Resource.Id.tv_total_earnings).Text = payrollSummaryInfo.DisplayTotalEarningsString();
            // A new adapter is created for every response, replacing the previous range's rows.
            _rootView.FindViewById<ListView>(Resource.Id.listview).Adapter = new PayrollDeductionItemAdapter(Activity, payrollSummaryInfo.Deductions);
            ShowWarningDialog(payrollSummaryInfo.Warning);
        }

        private void OnDateTextClick()
        {
            DateRangePickerDialogFragment.NewInstance(this, _startDate, _endDate).Show(Activity.SupportFragmentManager, null);
        }

        /// <summary>
        /// No dialog opens here: a null or empty warning hides the warning layout, and any other
        /// text shows it in that layout.
        /// </summary>
        private void ShowWarningDialog(string warning)
        {
            if (string.IsNullOrEmpty(warning))
            {
                _lnWarning.Visibility = ViewStates.Gone;
                return;
            }
            _lnWarning.Visibility = ViewStates.Visible;
            _tvWarning.Text = warning;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.tv_from_to)
                OnDateTextClick();
        }

        public void OnDateRangeSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
        {
            // Forwards to the virtual OnDateSelected, which a subclass can override.
            OnDateSelected(startDay, startMonth, startYear, endDay, endMonth, endYear);
        }

        protected virtual void OnDateSelected(int startDay, int startMonth, int startYear, int endDay, int endMonth,
            int endYear)
        {
            ShowProgressDialog("Loading data...");

            // Months arrive zero-based and are shifted by one: startMonth 2 with startDay 5 gives
            // day 5 of month 3. An invalid combination makes the DateTime constructor throw.
            _startDate = new DateTime(startYear, startMonth + 1, startDay);
            _endDate = new DateTime(endYear, endMonth + 1, endDay);
            _tvFromToDate.Text = $"From {_startDate.ToString("d MMM yyyy")} to {_endDate.ToString("d MMM yyyy")}";

            PayrollSummary.GetPayrollSummary(_startDate, _endDate, GetPayrollSummarySuccess, HandleException);

        }

    }

    /// <summary>
    /// Binds each DeductionInfo to a row with a pie chart, a name and an amount.
    /// </summary>
    public class PayrollDeductionItemAdapter : BaseAdapter
    {
        private IList<DeductionInfo> _deductions; 
        private Context _context;

        public PayrollDeductionItemAdapter(Context context, IList<DeductionInfo> list)
        {
            _context = context;
            _deductions = list;
        }

        public override int Count => _deductions.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DeductionViewHolder viewHolder;

            // A row is inflated only when the ListView has no view to recycle; recycled rows carry
            // their holder in Tag.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.payroll_deduction_item, null);

                viewHolder = new DeductionViewHolder();
                viewHolder.PieChart = convertView.FindViewById<SimplePieChart>(Resource.Id.pie_chart);
                viewHolder.TvName = convertView.FindViewById<TextView>(Resource.Id.tv_tax_name);
                viewHolder.TvAmount = convertView.FindViewById<TextView>(Resource.Id.tv_tax_amount);

                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = convertView.Tag as DeductionViewHolder;
            }

            var payrollInfo = _deductions[position];
            // The percentage goes to SimplePieChart.SetData, which decides how the value is drawn.
            viewHolder.PieChart.SetData(payrollInfo.Percentage);
            viewHolder.TvName.Text = payrollInfo.Name;
            viewHolder.TvAmount.Text = payrollInfo.DisplayAmountString();

            return convertView;
        }

        private class DeductionViewHolder : Java.Lang.Object
        {
            public SimplePieChart PieChart { get; set; }
            public TextView TvName { get; set; }
            public TextView TvPercentage { get; set; }
            public TextView TvAmount { get; set; }
        }
    }
}
