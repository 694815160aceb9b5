/*
 * Acts as a list adapter for pay runs mixed with header rows. An entry with a null Id is drawn as
 * an upper-case status separator; every other entry is drawn as a selectable row with a radio
 * button. The selected position lives in the adapter. A tap copies it into a static field on one
 * of two fragments, chosen by typeSelect, then redraws the list so only one button is checked.
 */
using Android.Views;
using System;
using Android.Widget;
using Android.Content;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using System.Collections.Generic;
using MyPay.AndroidApp.Fragments;
using MyPay.Core;

namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class PayRunListAdapter : BaseAdapter
    {
        #region Properties

        private IList<OnlinePayRunInfo> _listPayRun;
        readonly Context _context;
        /// <summary>
        /// The starting 1 is always replaced by the constructor. Positions count separator rows
        /// too.
        /// </summary>
        private int _selectedPosition = 1;
        private string _typeSelect;

        #endregion
        #region Constructs

        public PayRunListAdapter(Context context, IList<OnlinePayRunInfo> listPayRun, int selectedPosition, string typeSelect)
        {
            _listPayRun = listPayRun;
            _context = context;
            _selectedPosition = selectedPosition;
            _typeSelect = typeSelect;
        }

        #endregion
        #region Function

        public override int Count
        {
            get
            {
                // A null list shows as empty.
                if (_listPayRun.IsNullValue()) return 0;
                return _listPayRun.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is exposed; rows read _listPayRun by position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            OnlinePayRunInfo item = _listPayRun[position];
            if (item.Id == null)
            {
                // A new view is inflated on every call and convertView is never reused, so each
                // radio button gets exactly one click handler.
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.timesheet_pay_run_item_separator, parent, false);
                convertView.FindViewById<TextView>(Resource.Id.timesheet_pay_run_item_txt_status).Text = item.Status.ToUpper();
            }
            else
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.timesheet_pay_run_item, parent, false);
                ImageView imgLockedPayRun = convertView.FindViewById<ImageView>(Resource.Id.img_LockedPayRun);
                TextView payRunDescription = convertView.FindViewById<TextView>(Resource.Id.txt_PayRunDescription);
                RadioButton rbSelectPayRun = convertView.FindViewById<RadioButton>(Resource.Id.rb_SelectPayRun);
                // The description reads as "PE ", the period end date as day, short month and
                // year, then ", Pay Run " and the id.
                payRunDescription.Text = string.Format("PE {0}, Pay Run {1}", item.PeriodEndDate.ToString("d MMM yyyy"), item.Id);

                // The lock icon is shown only for locked runs; otherwise the layout's default
                // visibility applies.
                if (item.Locked) imgLockedPayRun.Visibility = ViewStates.Visible;
                // Only the row whose position equals the selection is checked.
                rbSelectPayRun.Checked = position == _selectedPosition;
                // The tag carries the row's position into the click handler.
                rbSelectPayRun.Tag = position;
                rbSelectPayRun.Click += (object sender, EventArgs e) =>
                {
                    _selectedPosition = (int)rbSelectPayRun.Tag;
                    // Only an exact "PayRunApprove" updates the approve fragment; any other value
                    // updates the personal timesheet fragment.
                    if (_typeSelect.Equals("PayRunApprove")) ApproveTimeSheetFragment.PositionPayRunSelect = _selectedPosition;
                    else MyTimeSheetFragment.PositionPayRunSelect = _selectedPosition;
                    // The redraw clears the previously checked button.
                    NotifyDataSetChanged();
                };
            }

            return convertView;
        }

        #endregion
    }
}
