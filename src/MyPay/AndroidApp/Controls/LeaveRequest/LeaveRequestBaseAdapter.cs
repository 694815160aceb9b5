/*
 * Feeds an expandable list of leave requests grouped by an integer key, serving both the user's
 * own leave and requests awaiting approval. Group headers render as blank views, so only child
 * rows are visible. Each row keeps a view holder in its Tag. Click handlers are attached once,
 * when the row is inflated, and read the holder's current group position and request, so a
 * recycled row acts on whatever it shows now. On the pending approval tab, ticks are recorded per
 * request, reported through CheckBoxChanged and read back by GetSelectedLeaveRequests.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content.Resources;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Object = Java.Lang.Object;

namespace MyPay.AndroidApp.Controls.LeaveRequest
{
    public class LeaveRequestBaseAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Receives true when every recorded tick is off, and false when at least one request is
        /// ticked.
        /// </summary>
        public delegate void UpdateOnCheckBoxChange(bool allUnchecked);
        public event UpdateOnCheckBoxChange CheckBoxChanged;

        /// <summary>
        /// Looked up with groupPosition as the key, while GroupCount is the number of keys, so the
        /// keys are expected to run from 0 to count minus 1.
        /// </summary>
        private readonly Dictionary<int, LeaveRequestData> _leaveRequestData;
        /// <summary>
        /// Ticks are keyed by group position plus request. Unticking stores false rather than
        /// removing the entry.
        /// </summary>
        private readonly IDictionary<KeyValuePair<int, LeaveRequestInfo>, bool> _leaveRequestsByChecked;
        private readonly bool _isMyLeave;
        private readonly string _leaveRequestStatus;
        private readonly Activity _context;

        public LeaveRequestBaseAdapter(Activity context, Dictionary<int, LeaveRequestData> leaveRequestData, bool isMyLeave,
            string leaveRequestStatus)
        {
            _leaveRequestData = leaveRequestData;
            _leaveRequestsByChecked = new Dictionary<KeyValuePair<int, LeaveRequestInfo>, bool>();
            _isMyLeave = isMyLeave;
            _leaveRequestStatus = leaveRequestStatus;
            _context = context;
        }

        public void UpdateFragmentForLeaveRequest(MyPayLeaveRequest leaveRequest, bool isMyLeave)
        {
            // Only a HomeActivity host opens the detail view; with any other context the click
            // does nothing.
            var activity = _context as HomeActivity;
            activity?.ShowLeaveRequestFragment(leaveRequest, isMyLeave, false);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A child position past the group's last request gets an empty placeholder view
            // instead of an index error.
            if (GetChildrenCount(groupPosition) - 1 < childPosition)
            {
                return new View(_context);
            }

            var leaveRequestRow = _leaveRequestData[groupPosition].LeaveRequests[childPosition];
            var row = convertView;
            LeaveRequestViewHolder viewHolder = null;
            // A recycled row whose Tag holds no view holder is treated as new and is inflated
            // again.
            if (row != null)
            {
                viewHolder = row.Tag as LeaveRequestViewHolder;
            }

            if (viewHolder == null)
            {
                // The layout depends on the adapter-wide mode, so a recycled row was inflated for
                // the same mode.
                row = _context.LayoutInflater.Inflate(
                    _isMyLeave ? Resource.Layout.LeaveRequestItem : Resource.Layout.LeaveApprovalRequestItem, null);
                viewHolder = new LeaveRequestViewHolder
                {
                    LeaveRequestLineLayout = row.FindViewById<LinearLayout>(Resource.Id.leaverequest_line),
                    CheckBox = row.FindViewById<CheckBox>(Resource.Id.var_leaverequestitem_checkbox),
                    LeaveRequestDate = row.FindViewById<TextView>(Resource.Id.var_leaverequest_item_date),
                    LeaveRequestLeaveType = row.FindViewById<TextView>(Resource.Id.var_leaverequest_item_leave_type),
                    LeaveRequestEmployeeName = row.FindViewById<TextView>(Resource.Id.var_leaverequest_item_employee_name),
                    LeaveRequestLeaveAmount = row.FindViewById<TextView>(Resource.Id.var_leaverequest_item_leave_amount),
                    NegativeWarning = row.FindViewById<ImageView>(Resource.Id.imv_negative_warning),
                    Attachment = row.FindViewById<ImageView>(Resource.Id.var_leaverequest_item_attached),
                    ViewSelectApproveLeave = row.FindViewById<View>(Resource.Id.view_select_leaveapprove)
                };

                // The handler captures the holder, not the request, so it acts on whichever
                // request was bound last.
                viewHolder.LeaveRequestLineLayout.Click += delegate { OnChildClick(viewHolder); };

                if (_isMyLeave)
                {
                    viewHolder.LeaveRequestLeaveAmount.SetCompoundDrawablesWithIntrinsicBounds(null, null,
                        ResourcesCompat.GetDrawable(_context.Resources, Resource.Drawable.ic_units, null), null);
                    viewHolder.LeaveRequestLeaveType.SetTypeface(null, TypefaceStyle.Bold);
                }
                else
                {
                    viewHolder.LeaveRequestEmployeeName.SetTypeface(null, TypefaceStyle.Bold);
                    // Selection works only on the pending tab, where the status string equals the
                    // Pending enum name. On other tabs the checkbox and the select area are made
                    // inert.
                    if (_leaveRequestStatus.Equals(LeaveStatus.Pending.ToString()))
                    {
                        viewHolder.CheckBox.Visibility = ViewStates.Visible;
                        // Example: tapping an unticked row stores true and raises the event with
                        // false. Tapping it again stores false, and if no other entry is true the
                        // event gets true.
                        viewHolder.ViewSelectApproveLeave.Click += delegate {
                                viewHolder.CheckBox.Checked = !viewHolder.CheckBox.Checked;
                                _leaveRequestsByChecked[new KeyValuePair<int, LeaveRequestInfo>(
                                 viewHolder.GroupPosition, viewHolder.ChildObject)] = viewHolder.CheckBox.Checked;
                                    var allUnchecked = _leaveRequestsByChecked.All(x => !x.Value);
                                    CheckBoxChanged?.Invoke(allUnchecked);
                        };
                    }
                    else
                    {
                        viewHolder.CheckBox.Focusable = false;
                        viewHolder.CheckBox.Clickable = false;
                        viewHolder.ViewSelectApproveLeave.Enabled = false;
                    }
                    
                    // Set when the row is inflated, and again on every bind below, since a
                    // recycled row could still show the warning state of another request.
                    if (leaveRequestRow.HasProjectedLeaveBalance
                        && leaveRequestRow.GetProjectedBalanceReducedByLeaveTaken() < 0)
                    {
                        viewHolder.NegativeWarning.Visibility = ViewStates.Visible;
                        
                    }
                    else
                    {
                        viewHolder.NegativeWarning.Visibility = ViewStates.Gone;
                    }
                    
                    if (leaveRequestRow.HasLeaveDocument)
                    {
                        viewHolder.Attachment.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        viewHolder.Attachment.Visibility = ViewStates.Gone;
                    }
                }


                row.Tag = viewHolder;
            }

            viewHolder.LeaveRequestDate.Text = leaveRequestRow.GetLeaveDateDisplayText();
            viewHolder.LeaveRequestLeaveType.Text = leaveRequestRow.LeaveTypeSummary.Name;
            viewHolder.LeaveRequestLeaveAmount.Text = leaveRequestRow.GetLeaveAmountDisplayText();
            // Group position and request are rebound on every call because the click handlers and
            // the tick key are built from them.
            viewHolder.GroupPosition = groupPosition;
            viewHolder.ChildObject = leaveRequestRow;
            // The request is wrapped so it can be stored in a Java Tag.
            viewHolder.LeaveRequestLineLayout.Tag = new JavaObjectWrapper(leaveRequestRow);
            // Reset on every bind so a recycled row does not keep the attachment icon of the
            // request it showed before.
            viewHolder.Attachment.Visibility = leaveRequestRow.HasLeaveDocument ? ViewStates.Visible : ViewStates.Gone;

            if (!_isMyLeave)
            {
                viewHolder.LeaveRequestEmployeeName.Text = _leaveRequestData[groupPosition].EmployeeName;
                viewHolder.NegativeWarning.Visibility = leaveRequestRow.HasProjectedLeaveBalance
                    && leaveRequestRow.GetProjectedBalanceReducedByLeaveTaken() < 0 ? ViewStates.Visible : ViewStates.Gone;
                if (_leaveRequestStatus.Equals(LeaveStatus.Pending.ToString()))
                {
                    var key = new KeyValuePair<int, LeaveRequestInfo>(viewHolder.GroupPosition, viewHolder.ChildObject);
                    // Restores this request's stored tick, because a recycled checkbox still holds
                    // the previous row's state. Rows that were never ticked show unticked.
                    viewHolder.CheckBox.Checked = _leaveRequestsByChecked.ContainsKey(key)
                        && _leaveRequestsByChecked[key];
                }
            }

            return row;
        }

        public void OnChildClick(LeaveRequestViewHolder selectedRow)
        {
            // Combines the clicked request with its group's data to build the request passed to
            // the detail view.
            var leaveRequest = MyPayLeaveRequest.Create(selectedRow.ChildObject,
                _leaveRequestData[selectedRow.GroupPosition]);
            UpdateFragmentForLeaveRequest(leaveRequest, _isMyLeave);
        }

        public IList<KeyValuePair<int, LeaveRequestInfo>> GetSelectedLeaveRequests()
        {
            // Returns only the keys whose stored value is true. Entries unticked later stay in the
            // dictionary but are filtered out here.
            return _leaveRequestsByChecked.Where(x => x.Value).Select(x => x.Key).ToList();
        }

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return new JavaObjectWrapper(_leaveRequestData[groupPosition].LeaveRequests[childPosition]);
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _leaveRequestData[groupPosition].LeaveRequests.Count;
        }

        public override Object GetGroup(int groupPosition)
        {
            // Returns null because group headers carry no data; GetGroupView likewise returns
            // blank views.
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return new View(_context);
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool AreAllItemsEnabled()
        {
            return true;
        }

        public override int GroupCount => _leaveRequestData.Keys.Count;

        public override bool HasStableIds => true;
    }
}
