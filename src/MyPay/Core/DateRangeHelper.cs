using System;
using System.Collections.Generic;
using System.Linq;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;

namespace MyPay.Core
{
    public class DateRangeHelper
    {
        public static DateTime? GetDefaultStartDate(bool forDisplay = false)
        {
            if (!forDisplay)
            {
                return null;
            }

            // display 1 months before current date
            return DateTime.Now.AddMonths(-1);
        }

        public static DateTime? GetDefaultEndDate(bool forDisplay = false)
        {
            if (!forDisplay)
            {
                return null;
            }

            // display 2 months after current date
            return DateTime.Now.AddMonths(2);
        }

        /// <summary>
        /// Widens the default window (one month back, two months ahead) so every pending leave
        /// request is fully visible. An empty list, or one with no pending requests, yields the
        /// default window unchanged.
        /// </summary>
        public static void GetDateRangeDefaultDates(IList<LeaveRequestData> leaveRequestDatas, out DateTime oStartDate, out DateTime oEndDate)
        {
            var startDefaultDate = GetDefaultStartDate(true);
            var endDefaultDate = GetDefaultEndDate(true);

            foreach (var leaveRequestData in leaveRequestDatas)
            {
                // Status is matched against the enum name as text, so the comparison is exact and
                // case-sensitive.
                var pendingLeaveRequests = leaveRequestData.LeaveRequests.Where(n => n.Status.Equals(LeaveStatus.Pending.ToString())).ToList();
                if (pendingLeaveRequests.Any())
                {
                    var minStartDate = pendingLeaveRequests.Min(x => x.StartDate); // this is the earliest date
                    var maxEndDate = pendingLeaveRequests.Max(x => x.EndDate); // this is the latest date

                    // Only update the DefaultStartDate if the earliest start date is earlier than the current DefaultStartDate
                    // This ensures we always get the earliest date from all pending leave requests
                    if (minStartDate < startDefaultDate)
                    {
                        startDefaultDate = minStartDate;
                    }

                    // Only update the DefaultEndDate if the latest end date is later than the current DefaultEndDate
                    // This ensures we always get the latest date from all pending leave requests
                    if (maxEndDate > endDefaultDate)
                    {
                        endDefaultDate = maxEndDate;
                    }
                }
            }

            // Both defaults are built with forDisplay true and so always have a value; calling the
            // getters without it would make this throw.
            oStartDate = startDefaultDate.Value;
            oEndDate = endDefaultDate.Value;
        }
    }
}
