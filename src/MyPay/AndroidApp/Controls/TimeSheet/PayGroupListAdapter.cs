/*
 * Lists pay groups with one radio button each and tracks the chosen one by list position. GetView
 * inflates a fresh row, labels it "Pay Group: name" and checks the radio only at the selected
 * position. A click stores that position both here and in
 * ApproveTimeSheetFragment.PositionPayGroupSelect, then refreshes the list so the other rows
 * uncheck.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using MyPay.AndroidApp.Fragments;

namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class PayGroupListAdapter : BaseAdapter
    {
		private IList<PayGroup> _listPayGroup;
		private Context _context;
		/// <summary>
		/// The constructor always replaces this initial 1 with the caller's value.
		/// </summary>
		private int _selectedPosition = 1;
		public PayGroupListAdapter(Context context, IList<PayGroup> listPayGroup, int selectedPosition)
        {
			_listPayGroup = listPayGroup;
			_context = context;
			_selectedPosition = selectedPosition;
		}

		/// <summary>
		/// A null list counts as empty.
		/// </summary>
		public override int Count => _listPayGroup.IsNotNullValue() == false ? 0 : _listPayGroup.Count;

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
			convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_row_paygroup_list_timesheet, parent, false);

			TextView tvNamePayGroup = convertView.FindViewById<TextView>(Resource.Id.tvNamePayGroup);
			RadioButton rbSelectPayGroup = convertView.FindViewById<RadioButton>(Resource.Id.rbSelectPayGroup);

			PayGroup payGroup = _listPayGroup[position];
			tvNamePayGroup.Text = string.Format("Pay Group: {0}", payGroup.PayGroupName);
			rbSelectPayGroup.Checked = position == _selectedPosition;
			rbSelectPayGroup.Tag = position;
			rbSelectPayGroup.Click += delegate
			{
				_selectedPosition = (int)rbSelectPayGroup.Tag;
				ApproveTimeSheetFragment.PositionPayGroupSelect = _selectedPosition;
				// Radio buttons in separate rows are not grouped, so this refresh is what unchecks
				// the row selected before.
				NotifyDataSetChanged();
			};

			return convertView;
		}
	}
}
