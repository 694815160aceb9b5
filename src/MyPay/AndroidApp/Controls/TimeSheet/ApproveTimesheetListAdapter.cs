/*
 * Binds approval rows to a list and tracks which rows the user has ticked. GetView inflates a new
 * row view on every call and fills in the name, the cost box suffix, the status colour, a summary
 * of the row's PGCP and leave cells, and the checkbox state from the selection list. Tapping a row
 * flips its checkbox, adds or removes the Row in the selection, and raises CheckBoxChanged. The
 * event passes the same live list that GetSelectedApproveTimesheet returns.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using System.Text;
using System;
using Android.Views;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class ApproveTimesheetListAdapter : BaseAdapter
    {
        /// <summary>
        /// Handlers receive the adapter's own selection list, not a copy, so later taps change what
        /// they hold.
        /// </summary>
        public delegate void UpdateOnCheckBoxChange(IList<Row> approveTimesheetChecked);
        public event UpdateOnCheckBoxChange CheckBoxChanged = null;

        private IList<Row> _approveTimesheets;
        private Context _context;
        /// <summary>
        /// Selected rows are matched by Row reference through Contains and Remove, so a selection
        /// follows the object rather than its position.
        /// </summary>
        private IList<Row> _approveTimesheetChecked;

        public ApproveTimesheetListAdapter(Context context, IList<Row> approveTimesheets)
        {
            _context = context;
            _approveTimesheets = approveTimesheets;
            _approveTimesheetChecked = new List<Row>();
        }

        public override int Count => _approveTimesheets.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public IList<Row> GetSelectedApproveTimesheet()
        {
            return _approveTimesheetChecked;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored and a fresh view is inflated each time, so every visible
            // state below, including the checkbox, must be set again from the model here.
            convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_row_Approve_Timesheet, parent, false);
            CheckBox cbApproveTimesheet = convertView.FindViewById<CheckBox>(Resource.Id.cbApproveTimesheet);
            View colorStatus = convertView.FindViewById<View>(Resource.Id.colorStatus);
            TextView tvApproveTimesheetValue = convertView.FindViewById<TextView>(Resource.Id.tvApproveTimesheetValue);
            TextView tvApproveTimesheetName = convertView.FindViewById<TextView>(Resource.Id.tvApproveTimesheetName);
            TextView tvApproveTimesheetCostBox = convertView.FindViewById<TextView>(Resource.Id.tvApproveTimesheetCostBox);
            View layoutRowApproveTimesheet = convertView.FindViewById<View>(Resource.Id.layoutRowApproveTimesheet);

            layoutRowApproveTimesheet.Click += delegate (object sender, EventArgs e)
            {
                cbApproveTimesheet.Checked = !cbApproveTimesheet.Checked;

                // The position comes from the Tag assigned at the end of GetView, which has
                // already run by the time a tap arrives.
                int pos = (int)((View)sender).Tag;
                if (_approveTimesheetChecked.Contains(_approveTimesheets[pos]))
                {
                    _approveTimesheetChecked.Remove(_approveTimesheets[pos]);
                }
                else
                {
                    _approveTimesheetChecked.Add(_approveTimesheets[pos]);
                }
                CheckBoxChanged?.Invoke(_approveTimesheetChecked);
            };
            Row currentRow = _approveTimesheets[position];

            tvApproveTimesheetName.Text = currentRow.Name.Trim();
            if (!string.IsNullOrEmpty(currentRow.CostBox))
            {
                tvApproveTimesheetCostBox.Visibility = ViewStates.Visible;
                // Only the text after the last space is shown: "10 North Office" gives "Office". A
                // value with no space gives LastIndexOf -1, so the whole string is kept.
                tvApproveTimesheetCostBox.Text = currentRow.CostBox.Substring(currentRow.CostBox.LastIndexOf(" ") + 1);
            }

            ChangeColorByStatus(colorStatus, currentRow.Status);
            IList<Leavecell> listLeavecell = new List<Leavecell>();
            // PGCP cells are added before leave cells, and that order carries into the summary
            // text.
            TotalLeavecell(listLeavecell, currentRow.PgcpInfo.PGCPCells);
            TotalLeavecell(listLeavecell, currentRow.LeaveInfo.LeaveCells);
            tvApproveTimesheetValue.Text = FormatListTimesheetDisplay(listLeavecell);

           // Restores the tick from the selection list because the view is new; without this a
           // ticked row would lose its tick when redrawn.
           cbApproveTimesheet.Checked = _approveTimesheetChecked.Contains(_approveTimesheets[position]);

            cbApproveTimesheet.Tag = position;
            layoutRowApproveTimesheet.Tag = position;
            return convertView;
        }

        private string FormatTimesheetValue(string valueTimesheet)
        {
            if (valueTimesheet.Contains(" Hours"))
            {
                // Replace removes every occurrence, so "8 Hours" becomes "8".
                return valueTimesheet.Replace(" Hours", "");
            }

            return valueTimesheet;
        }

        /// <summary>
        /// Each cell becomes "Header Data", with a line break between cells but none after the
        /// last. For example, Ordinary with "8 Hours" and Sick with "4" give "Ordinary 8" and "Sick
        /// 4" on two lines.
        /// </summary>
        private string FormatListTimesheetDisplay(IList<Leavecell> listLeavecell)
        {
            StringBuilder finalvalueTimesheetDisplay = new StringBuilder("");
            if (listLeavecell.IsNotNullValue() || listLeavecell.Count > 0)
            {
                foreach (var leaveCell in listLeavecell)
                {
                    finalvalueTimesheetDisplay.Append(leaveCell.Header.Name);
                    finalvalueTimesheetDisplay.Append(" ");
                    finalvalueTimesheetDisplay.Append(FormatTimesheetValue(leaveCell.Data));
                    // The last-cell test compares references, not values.
                    if (leaveCell != listLeavecell[listLeavecell.Count - 1])
                        finalvalueTimesheetDisplay.AppendLine();
                }
            }

            return finalvalueTimesheetDisplay.ToString();
        }

        /// <summary>
        /// Statuses other than Submitted, HasNote and Confirmed leave the strip's background as the
        /// layout defines it.
        /// </summary>
        private void ChangeColorByStatus(View colorApproveTimesheet, int status)
        {
            if (status == TimesheetStatus.Submitted) colorApproveTimesheet.SetBackgroundColor(new Color(ContextCompat.GetColor(_context, Resource.Color.color_C6B940)));
            else if (status == TimesheetStatus.HasNote) colorApproveTimesheet.SetBackgroundColor(new Color(ContextCompat.GetColor(_context, Resource.Color.color_gotNote)));
            else if (status == TimesheetStatus.Confirmed) colorApproveTimesheet.SetBackgroundColor(new Color(ContextCompat.GetColor(_context, Resource.Color.colorGreenBg)));
        }

        private void TotalLeavecell(IList<Leavecell> listTotalLeavecell, IList<Leavecell> listLeavecell)
        {
            // A null or empty source adds nothing.
            if (listLeavecell.IsNotNullValue() && listLeavecell.Count > 0)
            {
                foreach (var leavecell in listLeavecell)
                {
                    listTotalLeavecell.Add(leavecell);
                }
            }
        }
    }
}
