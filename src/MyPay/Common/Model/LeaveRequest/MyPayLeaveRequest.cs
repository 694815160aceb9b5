using System;
using System.IO;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.Summary;
using Newtonsoft.Json;

namespace MyPay.Common.Model.LeaveRequest
{
    /// <summary>
    /// This is a leave request as it is sent to be saved, approved or withdrawn. An Id of 0 marks
    /// a new request. The attachment fields stay on the device.
    /// </summary>
    [Serializable]
    public class MyPayLeaveRequest
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int LeaveTypeId { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Unit { get; set; }
        public decimal LeaveDays { get; set; }
        public decimal AmountTaken { get; set; }
        public string Comment { get; set; }
        public string Reason { get; set; }
        public bool HasLeaveDocument { get; set; }
        public int DocumentId { get; set; }

        [JsonIgnore]
        public FileInfo AttachmentFileInfo { get; set; }

        [JsonIgnore]
        public string AttachmentErrorMessage { get; set; }

        /// <summary>
        /// A new pending request from today to today, of the given leave type where there is one.
        /// </summary>
        public static MyPayLeaveRequest NewLeaveRequest(LeaveTypeSummary leaveType)
        {
            return new MyPayLeaveRequest
            {
                LeaveTypeId = leaveType?.LeaveTypeId ?? 0,
                Unit = leaveType?.Unit,
                Status = LeaveStatus.Pending.ToString(),
                StartDate = DateTime.Today,
                EndDate = DateTime.Today
            };
        }

        /// <summary>
        /// The request of a list row, with the employee of the group it stands in.
        /// </summary>
        public static MyPayLeaveRequest Create(LeaveRequestInfo leaveRequest, LeaveRequestData leaveRequestData)
        {
            return new MyPayLeaveRequest
            {
                Id = leaveRequest.Id,
                EmployeeId = leaveRequestData.EmployeeId,
                EmployeeCode = leaveRequestData.EmployeeCode,
                EmployeeName = leaveRequestData.EmployeeName,
                LeaveTypeId = leaveRequest.LeaveTypeSummary?.LeaveTypeId ?? 0,
                Status = leaveRequest.Status,
                StartDate = leaveRequest.StartDate,
                EndDate = leaveRequest.EndDate,
                Unit = leaveRequest.Unit,
                LeaveDays = leaveRequest.LeaveDays,
                AmountTaken = leaveRequest.AmountTaken,
                Comment = leaveRequest.Comment,
                Reason = leaveRequest.Reason,
                HasLeaveDocument = leaveRequest.HasLeaveDocument,
                DocumentId = leaveRequest.DocumentId
            };
        }
    }
}
