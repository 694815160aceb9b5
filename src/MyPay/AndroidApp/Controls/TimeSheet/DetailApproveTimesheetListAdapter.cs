/*
 * Shows a read-only list of daily timesheet entries for approval, inflating a new row for each
 * entry. Each row shows the pay component name, the day, an optional note icon, the home cost box
 * name and the value. The selection checkbox from the shared row layout is hidden. Entries that
 * meet any lock condition are greyed out and disabled, and their CheckHidden flag is set on the
 * model object itself.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using Android.Views;
using Android.Graphics;

namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class DetailApproveTimesheetListAdapter : BaseAdapter
    {
        private IList<DailyTimesheetInfo> _dailyTimesheets;
        private Context _context;
        /// <summary>
        /// Together with a component's IsTimesheetBlankable, this flag locks an entry; see the
        /// check in GetView.
        /// </summary>
        private bool _isSalaried;
        private bool _isLockedPayrun;
        private string _payrunStatus;

        public DetailApproveTimesheetListAdapter(Context context, IList<DailyTimesheetInfo> dailyTimesheets, bool isSalaried, string payrunStatus, bool isLocked)
        {
            _context = context;
            _dailyTimesheets = dailyTimesheets;
            _isSalaried = isSalaried;
            _payrunStatus = payrunStatus;
            _isLockedPayrun = isLocked;
        }

        public override int Count => _dailyTimesheets.Count;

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
            convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_row_detail_approve_timesheet, parent, false);

            LinearLayout row_detail_approve_timesheet = convertView.FindViewById<LinearLayout>(Resource.Id.row_detail_approve_timesheet);
            
            CheckBox cbDetailApproveTimesheet = convertView.FindViewById<CheckBox>(Resource.Id.cbDetailApproveTimesheet);
            // The row layout is shared with the selectable list, so the checkbox must be hidden
            // here.
            cbDetailApproveTimesheet.Visibility = ViewStates.Gone;

            TextView tvDetailApproveTimesheetPayComponentName = convertView.FindViewById<TextView>(Resource.Id.tvDetailApproveTimesheetPayComponentName);
            ImageView tvDetailApprovedTimesheetShowNote = convertView.FindViewById<ImageView>(Resource.Id.tvDetailApprovedTimesheetShowNote);
            TextView tvDetailApprovedTimesheetShowValue = convertView.FindViewById<TextView>(Resource.Id.tvDetailApprovedTimesheetShowValue);
            TextView tvDetailApprovedTimesheetDay = convertView.FindViewById<TextView>(Resource.Id.tvDetailApprovedTimesheetDay);
            TextView txtTimesheetHomeCostBoxId = convertView.FindViewById<TextView>(Resource.Id.txtTimesheetHomeCostBoxId);

            DailyTimesheetInfo dailyTimesheet = _dailyTimesheets[position];
            tvDetailApproveTimesheetPayComponentName.Text = dailyTimesheet.PayComponentData.Name.ToString();
            // Shows an abbreviated weekday, a two-digit day, an abbreviated month and a four-digit
            // year.
            tvDetailApprovedTimesheetDay.Text = dailyTimesheet.Day.ToString("ddd, dd MMM yyyy");

            CheckAndShowData(dailyTimesheet, tvDetailApprovedTimesheetShowNote, txtTimesheetHomeCostBoxId, tvDetailApprovedTimesheetShowValue);

            //Check and Lock Item DailyTimesheetInfo
            if ((_isSalaried && dailyTimesheet.PayComponentData.IsTimesheetBlankable) 
                || (_payrunStatus.Equals("Closed")
                || _payrunStatus.Equals("Finalised") || dailyTimesheet.CheckTypeTimesheet || dailyTimesheet.Status.Equals("3") || _isLockedPayrun))
            {
                // Any one condition locks the entry: a salaried employee with a blankable
                // component, a payrun status of "Closed" or "Finalised", CheckTypeTimesheet, a
                // Status of "3", or a locked payrun. CheckHidden stays set on the shared model,
                // and nothing here resets it.
                dailyTimesheet.CheckHidden = true;
                convertView.Enabled = false;
                row_detail_approve_timesheet.Enabled = false;
                tvDetailApproveTimesheetPayComponentName.SetTextColor(Color.LightGray);
                tvDetailApprovedTimesheetDay.SetTextColor(Color.LightGray);
                txtTimesheetHomeCostBoxId.SetTextColor(Color.LightGray);
                tvDetailApprovedTimesheetShowValue.SetTextColor(Color.LightGray);
            }
            return convertView;
        }

        private void CheckAndShowData(DailyTimesheetInfo dailyTimesheet, ImageView imgComment,TextView txtTimesheetHomeCostBoxId, TextView txtTimesheetValue)
        {
            //Check to visible or hide view Note and icon view
            if (!string.IsNullOrEmpty(dailyTimesheet.Comments))
            {
                // The icon shows only when Comments is non-empty; otherwise the layout's default
                // visibility stays.
                imgComment.Visibility = ViewStates.Visible;
            }

            //Check and Binding data HomecostBoxId into Card of RecycleView
            if (dailyTimesheet.HomeCostBoxId.IsNotNullValue())
            {
                txtTimesheetHomeCostBoxId.Visibility = ViewStates.Visible;
                // Visibility depends on HomeCostBoxId, while the text shown is CostingName.
                txtTimesheetHomeCostBoxId.Text = dailyTimesheet.CostingName.ToString();
            }

            //Check and Binding data Value into Card of RecycleView
            if (dailyTimesheet.Value != 0)
            {
                // Shows up to four decimals with thousands separators: 1234.5 shows "1,234.5" and
                // 2 shows "2". A zero value leaves the layout's default text.
                txtTimesheetValue.Text = dailyTimesheet.Value.ToString("#,##0.####");
            }
        }
    }
}
