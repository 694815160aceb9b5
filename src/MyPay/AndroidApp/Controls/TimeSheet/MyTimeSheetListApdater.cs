/*
 * Lists an employee's daily timesheet entries with checkboxes for multi-select, using the approval
 * detail row layout with the checkbox left visible. GetView inflates a new row on each call, fills
 * it from the entry, and restores the checkbox from the selection list. It applies the same lock
 * rule as the detail list, which also disables the checkbox and the clickable row. Tapping a row
 * flips its checkbox, adds or removes the entry in the selection, and raises CheckBoxChanged with
 * true when nothing remains selected.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using Android.Content;
using System.Linq;
using Android.Graphics;
using System;

namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class MyTimeSheetListApdater : BaseAdapter
    {
        /// <summary>
        /// The flag is true once the selection has become empty, for example after unticking the
        /// last entry.
        /// </summary>
        public delegate void UpdateOnCheckBoxChange(bool allUnchecked);
        public event UpdateOnCheckBoxChange CheckBoxChanged = null;

        private IList<DailyTimesheetInfo> _dailyTimesheets;
        private Context _context;
        /// <summary>
        /// Selected entries are matched by reference; GetSelectedDailyTimesheet returns this same
        /// list, not a copy.
        /// </summary>
        private IList<DailyTimesheetInfo> _dailyTimesheetByChecked;
        private bool _isSalaried;
        private string _statusPayrun;
        private bool _isLockedPayrun;

        public MyTimeSheetListApdater(Context context, IList<DailyTimesheetInfo> dailyTimesheets, bool isSalaried, string statusPayrun, bool isLockedPayrun)
        {
            _context = context;
            _dailyTimesheets = dailyTimesheets;
            _dailyTimesheetByChecked = new List<DailyTimesheetInfo>();
            _isSalaried = isSalaried;
            _statusPayrun = statusPayrun;
            _isLockedPayrun = isLockedPayrun;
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

        public IList<DailyTimesheetInfo> GetSelectedDailyTimesheet()
        {
            return _dailyTimesheetByChecked;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_row_detail_approve_timesheet, parent, false);

            LinearLayout row_detail_approve_timesheet = convertView.FindViewById<LinearLayout>(Resource.Id.row_detail_approve_timesheet);
             CheckBox cbSelectTimesheet = convertView.FindViewById<CheckBox>(Resource.Id.cbDetailApproveTimesheet);

            TextView tvDetailApproveTimesheetPayComponentName = convertView.FindViewById<TextView>(Resource.Id.tvDetailApproveTimesheetPayComponentName);
            ImageView tvDetailApprovedTimesheetShowNote = convertView.FindViewById<ImageView>(Resource.Id.tvDetailApprovedTimesheetShowNote);
            TextView tvDetailApproveTimesheetValue = convertView.FindViewById<TextView>(Resource.Id.tvDetailApprovedTimesheetShowValue);
            TextView tvDetailApprovedTimesheetDay = convertView.FindViewById<TextView>(Resource.Id.tvDetailApprovedTimesheetDay);
            TextView txtTimesheetHomeCostBoxId = convertView.FindViewById<TextView>(Resource.Id.txtTimesheetHomeCostBoxId);

            View rowDetailApprovedTimesheet = convertView.FindViewById<View>(Resource.Id.rowDetailApprovedTimesheet);
            // A handler is attached to each newly inflated row. It reads the position from the Tag
            // set further down in this method.
            rowDetailApprovedTimesheet.Click += delegate(object sender, EventArgs e)
            {
                cbSelectTimesheet.Checked = !cbSelectTimesheet.Checked;
                int pos = (int)((View)sender).Tag;
                if (_dailyTimesheetByChecked.Contains(_dailyTimesheets[pos]))
                {
                    _dailyTimesheetByChecked.Remove(_dailyTimesheets[pos]);
                }
                else
                {
                    _dailyTimesheetByChecked.Add(_dailyTimesheets[pos]);
                }
                CheckBoxChanged?.Invoke(_dailyTimesheetByChecked.Count == 0);
            };

            DailyTimesheetInfo dailyTimesheet = _dailyTimesheets[position];
            tvDetailApproveTimesheetPayComponentName.Text = dailyTimesheet.PayComponentData.Name.ToString();
            tvDetailApprovedTimesheetDay.Text = dailyTimesheet.Day.ToString("ddd, dd MMM yyyy");

            //Check to visible or hide view Note and icon view
            if (!string.IsNullOrEmpty(dailyTimesheet.Comments))
            {
                tvDetailApprovedTimesheetShowNote.Visibility = ViewStates.Visible;
            }

            //Check and Binding data HomecostBoxId into Card of RecycleView
            if (dailyTimesheet.HomeCostBoxId.IsNotNullValue())
            {
                txtTimesheetHomeCostBoxId.Visibility = ViewStates.Visible;
                // Visibility depends on HomeCostBoxId, and the text shown is
                // HomeCostBoxDisplayName.
                txtTimesheetHomeCostBoxId.Text = dailyTimesheet.HomeCostBoxDisplayName.ToString();
            }

            //Check and Binding data Value into Card of RecycleView
            if (dailyTimesheet.Value != 0)
            {
                // For example, 1234.5 shows "1,234.5"; a zero value leaves the layout's default
                // text.
                tvDetailApproveTimesheetValue.Text = dailyTimesheet.Value.ToString("#,##0.####");
            }

            // Needed because the view is new each time; without it a ticked entry would lose its
            // tick when redrawn.
            cbSelectTimesheet.Checked = _dailyTimesheetByChecked.Contains(_dailyTimesheets[position]);

            cbSelectTimesheet.Tag = position;
            rowDetailApprovedTimesheet.Tag = position;

            // && binds tighter than ||, so the first clause means salaried and blankable, and the
            // rule matches the one in DetailApproveTimesheetListAdapter. Locked entries get
            // CheckHidden set on the shared model, and their checkbox and row are disabled.
            if (_isSalaried && dailyTimesheet.PayComponentData.IsTimesheetBlankable
                || _statusPayrun.Equals("Closed") || _statusPayrun.Equals("Finalised") || dailyTimesheet.CheckTypeTimesheet || dailyTimesheet.Status.Equals("3") || _isLockedPayrun)
            {
                dailyTimesheet.CheckHidden = true;
                convertView.Enabled = false;
                row_detail_approve_timesheet.Enabled = false;
                cbSelectTimesheet.Enabled = false;
                rowDetailApprovedTimesheet.Enabled = false;
                tvDetailApproveTimesheetPayComponentName.SetTextColor(Color.LightGray);
                tvDetailApproveTimesheetValue.SetTextColor(Color.LightGray);
                tvDetailApprovedTimesheetDay.SetTextColor(Color.LightGray);
                txtTimesheetHomeCostBoxId.SetTextColor(Color.LightGray);
            }
            return convertView;
        }
    }
}
