/*
 * Binds a list of leave type summaries to list rows, each showing the summary's name and balance
 * text in a title-item layout. A null list is treated as empty.
 */
using System.Collections.Generic;
using MyPay.Common.Model.LeaveBalance;
using MyPayAndroid;
using Android.Widget;

namespace MyPay.AndroidApp.Controls.LeaveBalance
{
    public class LeaveDataListAdapter : BaseAdapter<LeaveTypeSummary>
    {
        private readonly IList<LeaveTypeSummary> _leaveSummary;
        private readonly BaseActivity _activity;

        public LeaveDataListAdapter(IList<LeaveTypeSummary> leaveSummary, BaseActivity activity)
        {
            _leaveSummary = leaveSummary;
            _activity = activity;
        }

        /// <summary>
        /// A null list reports zero rows, so the list view draws nothing instead of failing.
        /// </summary>
        public override int Count => _leaveSummary == null ? 0 : _leaveSummary.Count;
        /// <summary>
        /// Yields null when the list itself is null; a bad position on a real list still throws
        /// from the list.
        /// </summary>
        public override LeaveTypeSummary this[int position] => _leaveSummary?[position];

        public override long GetItemId(int position)
        {
            // The row position serves as the item id.
            return position;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            // Reuses the recycled row when given one; otherwise inflates with attachToRoot false
            // so the list view adds it itself.
            var view = convertView ??
                   _activity.LayoutInflater.Inflate(Resource.Layout.LeaveAggregatedBalance_Title_Item, parent, false);
            var textView = view.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_LeaveText);
            var textViewBalance = view.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_LeaveBalanceHeaderText);
            // A null entry leaves both text views as they were.
            if (this[position] != null)
            {
                textView.Text = this[position].Name;
                textViewBalance.Text = this[position].GetBalanceDisplayText(false);
            }
            return view;
        }
    }
}
