/*
 * Keeps the views of one inflated leave request row, each looked up once, along with the group
 * position and the request last bound to the row. It derives from Java.Lang.Object so it can be
 * stored in a view's Tag.
 */
using Android.Views;
using Android.Widget;
using MyPay.Common.Model.LeaveRequest;
using Object = Java.Lang.Object;

namespace MyPay.AndroidApp.Controls.LeaveRequest
{
    public class LeaveRequestViewHolder : Object
    {
        public LinearLayout LeaveRequestLineLayout { get; set; }
        public CheckBox CheckBox { get; set; }
        public TextView LeaveRequestDate { get; set; }
        public TextView LeaveRequestLeaveType { get; set; }
        public TextView LeaveRequestEmployeeName { get; set; }
        public TextView LeaveRequestLeaveAmount { get; set; }
        public int GroupPosition { get; set; }
        public LeaveRequestInfo ChildObject { get; set; }
        public ImageView NegativeWarning { get; set; }
        public ImageView Attachment { get; set; }
        public View ViewSelectApproveLeave { get; set; }
    }
}
