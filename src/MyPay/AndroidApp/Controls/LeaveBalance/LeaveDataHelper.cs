/*
 * Splits a list of leave type summaries into one header type and the remaining child types, for a
 * balance view that has a single group. The constructor picks the header by id. Every getter then
 * reads from either the header or the child list, and group positions are ignored because the
 * group count is fixed at one. Balance text for both the header and the children comes from the
 * same ToBalanceText call.
 */
using MyPay.Common.Model.LeaveBalance;
using MyPay.Core.BusinessLayer.Helper;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MyPay.AndroidApp.Controls.LeaveBalance
{
    public class LeaveDataHelper
    {
        private readonly NumberFormatInfo _decimalFormat;
        private readonly List<LeaveTypeSummary> _leaveTypeList;
        /// <summary>
        /// Null when no summary has the header id. In that case every summary becomes a child, and
        /// the group falls back to a fixed title.
        /// </summary>
        private readonly LeaveTypeSummary _headerLeaveType;
        /// <summary>
        /// Annual leave (1) when headerLeaveTypeId is zero or negative; a positive value replaces it.
        /// </summary>
        private readonly int _headerLeaveTypeId = 1;

        public LeaveDataHelper(IList<LeaveTypeSummary> leaveTypes, int headerLeaveTypeId)
        {
            _leaveTypeList = new List<LeaveTypeSummary>();
            _decimalFormat = FormatHelper.GetDecimalFormat();
            // Example: ids [1, 3, 5] with headerLeaveTypeId 0 keep the default of 1, so the header
            // is type 1 and the children are 3 and 5. With headerLeaveTypeId 5, the header is type
            // 5 and the children are 1 and 3.
            if (headerLeaveTypeId > 0)
            {
                _headerLeaveTypeId = headerLeaveTypeId;
            }

            _headerLeaveType = leaveTypes.FirstOrDefault(x => (x.LeaveTypeId == _headerLeaveTypeId));

            if (_headerLeaveType != null)
            {
                foreach (var leaveType in leaveTypes)
                {
                    // Skips every summary that carries the header id, not only the one
                    // FirstOrDefault picked, so a repeated header id never appears as a child.
                    if (leaveType.LeaveTypeId != _headerLeaveTypeId)
                    {
                        _leaveTypeList.Add(leaveType);
                    }
                }
            }
            else
            {
                _leaveTypeList = new List<LeaveTypeSummary>(leaveTypes);
            }
        }

        public int GetGroupCount()
        {
            return 1;
        }

        public string GetChildName(int groupPosition, int childPosition)
        {
            // A position at or past the end of the child list yields an empty string instead of an
            // index error.
            if (_leaveTypeList.Count > childPosition)
            {
              return _leaveTypeList[childPosition].Name;
            }

            return string.Empty;
        }

        public int GetChildrenCount(int groupPosition)
        {
            return _leaveTypeList.Count;
        }

        public string GetChildBalanceText(int groupPosition, int childPosition)
        {
            if (_leaveTypeList.Count > childPosition)
            {
                return ToBalanceText(_leaveTypeList[childPosition]);
            }

            return string.Empty;
        }

        public string GetGroupBalanceText(int position)
        {
            if (_headerLeaveType != null)
            {
                return ToBalanceText(_headerLeaveType);
            }

            return string.Empty;
        }

        public string GetGroupName(int position)
        {
            if (_headerLeaveType != null)
            {
                return _headerLeaveType.Name;
            }

            return "LEAVE BALANCES";
        }

        private string ToBalanceText(LeaveTypeSummary leaveType)
        {
            return leaveType.GetBalanceDisplayText(false);
        }

        public bool HasHeaderLeaveType()
        {
            return _headerLeaveType != null;
        }
    }
}
