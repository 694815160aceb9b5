/*
 * Fills an expandable list from a PayComponentDataHelper. The helper's group count sizes the base
 * class's record of open groups at construction. Each view request reads the group text, total or
 * child line from the helper afresh. Headers are upper-cased, and totals and amounts are formatted
 * as currency with the money format. A layout is inflated only when the list passes no recycled
 * view.
 */
using Android.Views;
using Android.Widget;
using MyPay.Core.BusinessLayer.Helper;
using MyPayAndroid;

namespace MyPay.AndroidApp.Controls.PayslipDetails
{
    /// <summary>
    /// Payslip lines grouped by category: each group header shows the category and its total,
    /// each child a pay component and its amount, in the money format.
    /// </summary>
    public class PayslipExpandableDataAdapter : MyPayExpandableListAdapter
    {
        private readonly PayComponentDataHelper _helper;
        /// <summary>
        /// Row heights in dp, handed to the base constructor together with the divider height in
        /// pixels.
        /// </summary>
        private const int HeaderHeightDp = 45;
        private const int ChildHeightDp = 40;

        public PayslipExpandableDataAdapter(BaseActivity context, PayComponentDataHelper helper, int dividerHeight)
            : base(context, helper.GetGroupCount(), dividerHeight, HeaderHeightDp, ChildHeightDp)
        {
            _helper = helper;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A recycled view is reused as it is, and only its two texts are overwritten below, so
            // any field the row shows must be set on every call.
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.Payslip_ExpandableGroupHeader, null);
            }
            convertView.FindViewById<TextView>(Resource.Id.Payslip_ExpandableGroupHeaderText).Text = _helper.GetGroupText(groupPosition).ToUpper();
            convertView.FindViewById<TextView>(Resource.Id.Payslip_ExpandableGroupHeaderTotal).Text = _helper.GetGroupTotal(groupPosition).ToString("C", FormatHelper.GetMoneyFormat());
            return convertView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.Payslip_ExpandableChildItem, null);
            }
            // For a null line, both texts are set to null, which clears a recycled row; the ?.
            // also keeps ComponentAmount from being read on null.
            var line = _helper.GetChild(groupPosition, childPosition);
            convertView.FindViewById<TextView>(Resource.Id.Payslip_ExpandableChildComponentText).Text = line?.ComponentName;
            convertView.FindViewById<TextView>(Resource.Id.Payslip_ExpandableChildAmount).Text = line?.ComponentAmount.ToString("C", FormatHelper.GetMoneyFormat());
            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _helper.GetChildrenCount(groupPosition);
        }

        /// <summary>
        /// This count is read from the helper on each call, while the base class's open-group
        /// record keeps the size the helper gave at construction.
        /// </summary>
        public override int GroupCount => _helper.GetGroupCount();
    }
}
