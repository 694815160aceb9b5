/*
 * Drives an expandable list of leave balances, reading group and child names and balance texts
 * from a LeaveDataHelper. The base adapter gets the helper's group count and fixed header and
 * child heights in dp at construction. Group headers show the name upper-cased beside its balance.
 * A header is hidden when its group has no children and the helper reports no header leave type.
 * Views passed in by the list are reused rather than inflated again.
 */
using Android.Views;
using Android.Widget;
using MyPayAndroid;
namespace MyPay.AndroidApp.Controls.LeaveBalance
{
    public class LeaveExpandableDataAdapter : MyPayExpandableListAdapter
    {
        private readonly LeaveDataHelper _helper;
        /// <summary>
        /// Heights in dp, handed to the base constructor with the divider height.
        /// </summary>
        private const int HeaderHeightDp = 45;
        private const int ChildHeightDp = 40;

        /// <summary>
        /// The base receives the group count once here, while GroupCount asks the helper on every
        /// call.
        /// </summary>
        public LeaveExpandableDataAdapter(Android.App.Activity context,
         LeaveDataHelper helper, int dividerHeight) : base(context, helper.GetGroupCount(),
            dividerHeight, HeaderHeightDp, ChildHeightDp)
        {
            _helper = helper;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflated with no parent, so layout params come from the layout file alone.
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.LeaveAggregatedBalance_ExpanableGroupHeader, null);
            }
            convertView.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_ExpanableGroupHeaderText).Text = _helper.GetGroupName(groupPosition).ToUpper();
            convertView.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_ExpanableGroupHeaderBalance).Text = _helper.GetGroupBalanceText(groupPosition);

            // A recycled header may have been hidden for another group, so it is shown again first.
            convertView.Visibility = ViewStates.Visible;

            // If there are no children and there is no leave type then need to wipe f the group view
            if (GetChildrenCount(groupPosition) == 0 && !_helper.HasHeaderLeaveType())
            {
                // Gone also removes the header's space from the layout, unlike Invisible.
                convertView.Visibility = ViewStates.Gone;
            }
            return convertView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.LeaveAggregatedBalance_ExpandableChildItem, null);
            }
            convertView.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_ExpandableChildLeaveText).Text = _helper.GetChildName(groupPosition, childPosition);
            // The child layout reuses the group header's balance view id for its balance text.
            convertView.FindViewById<TextView>(Resource.Id.LeaveAggregatedBalance_ExpanableGroupHeaderBalance).Text = _helper.GetChildBalanceText(groupPosition, childPosition);

            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Both child and group counts come straight from the helper, so they follow its
            // current data.
            return _helper.GetChildrenCount(groupPosition);
        }

        public override int GroupCount => _helper.GetGroupCount();
    }
}
