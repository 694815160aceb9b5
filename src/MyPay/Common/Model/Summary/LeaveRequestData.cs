/*
 * Groups one employee's leave requests with that employee's id, code, name and a proxy-reportee
 * flag.
 */
using System.Collections.Generic;
using MyPay.Common.Model.LeaveRequest;

namespace MyPay.Common.Model.Summary
{
    public class LeaveRequestData
    {
        public int EmployeeId { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public bool IsProxyReportee { get; set; }
        public IList<LeaveRequestInfo> LeaveRequests { get; set; }
    }
}
