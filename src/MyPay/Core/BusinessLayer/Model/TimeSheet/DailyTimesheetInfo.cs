using System;
using Newtonsoft.Json;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    /// <summary>
    /// Class for daily time sheet value.
    /// </summary>
    [Serializable]
    public class DailyTimesheetInfo
    {
        /// <summary>
        /// Gets or sets the approved by.
        /// </summary>
        /// <value>The approved by.</value>
        public string ApprovedBy { get; set; }

        /// <summary>
        /// Gets or sets the approved date.
        /// </summary>
        /// <value>The approved date.</value>
        public DateTime ApprovedDate { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        /// <value>The comments.</value>
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets the day.
        /// </summary>
        /// <value>The day.</value>
        public DateTime Day { get; set; }

        /// <summary>
        /// Gets or sets the employee id.
        /// </summary>
        /// <value>The employee id.</value>
        public int EmployeeId { get; set; }

        /// <summary>
        /// Gets or sets the home cost box id.
        /// </summary>
        /// <value>The home cost box id.</value>
        public string HomeCostBoxId { get; set; }

        /// <summary>
        /// Gets the home cost box display name.
        /// </summary>
        /// <value>The home cost box display name.</value>
        [JsonIgnore]
        public string HomeCostBoxDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public String Id { get; set; }

        /// <summary>
        /// Gets or sets the job cost box id.
        /// </summary>
        /// <value>The job cost box id.</value>
        public string JobCostBoxId { get; set; }

        /// <summary>
        /// Gets or sets the pay component id.
        /// </summary>
        /// <value>The pay component id.</value>
        public string PayComponentId { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [submitted value changed].
        /// </summary>
        /// <value><c>true</c> if [submitted value changed]; otherwise, <c>false</c>.</value>
        public bool SubmittedValueChanged { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public decimal Value { get; set; }

        /// <summary>
        /// Client-only data. JsonIgnore keeps it out of what is sent to the server and out of what
        /// is read back.
        /// </summary>
        [JsonIgnore]
        public PayComponent PayComponentData { get; set; }

        [JsonIgnore]
        public bool CheckTypeTimesheet { get; set; }

        [JsonIgnore]
        public bool CheckHidden { get; set; }

        /// <summary>
        /// These are serialised both ways, unlike the JsonIgnore members above.
        /// </summary>
        public string PayComponentName { get; set; }
        public string CostingName { get; set; }
        public bool InactiveCosting { get; set; }

        public bool IsEditable { get; set; }
        public bool HasTimeEntry { get; set; }

        /// <summary>
        /// Sets only the day, value and local pay component data. The ids stay null until assigned.
        /// </summary>
        public DailyTimesheetInfo(DateTime day, decimal value, PayComponent payComponentData, bool checkTypeTimesheet)
        {
            Day = day;
            Value = value;
            PayComponentData = payComponentData;
            CheckTypeTimesheet = checkTypeTimesheet;
        }

        public DailyTimesheetInfo() { }
    }
}
