using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    /// <summary>
    /// Class for daily time sheet model.
    /// </summary>
    [System.Serializable]
    public class DailyTimesheet
    {
        /// <summary>
        /// Gets or sets the employee daily time sheet values.
        /// </summary>
        /// <value>The employee daily time sheet values.</value>
        public IList<DailyTimesheetInfo> EmployeeDailyTimesheetValues { get; set; }

        /// <summary>
        /// Gets or sets the employee time sheet value ids to delete.
        /// </summary>
        /// <value>The employee time sheet value ids to delete.</value>
        public EmployeeTimesheetDeleteModel EmployeeTimesheetValueIdsToDelete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Gets or sets the leave.
        /// </summary>
        /// <value>The leave.</value>
        public IList<Leave> Leave { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is salaried.
        /// </summary>
        /// <value><c>true</c> if this instance is salaried; otherwise, <c>false</c>.</value>
        public bool IsSalaried { get; set; }

        /// <summary>
        /// Public fields, not properties. The parameterless constructor leaves them null, so check
        /// before use.
        /// </summary>
        public HashSet<string> InactivePayComponents;
        public HashSet<string> InactiveCostings;

        /// <summary>
        /// Initializes a new instance of the <see cref="DailyTimesheet" /> class.
        /// </summary>
        /// <param name="employeeDailyTimesheetValues">The employee daily time sheet values.</param>
        /// <param name="leave">The leave.</param>
        /// <param name="employeeTimesheetValueIdsToDelete">The employee time sheet value ids to delete.</param>
        public DailyTimesheet(IList<DailyTimesheetInfo> employeeDailyTimesheetValues, IList<Leave> leave,
            EmployeeTimesheetDeleteModel employeeTimesheetValueIdsToDelete)
        {
            // Stores the references it is given, so changes to the lists elsewhere show here too.
            EmployeeDailyTimesheetValues = employeeDailyTimesheetValues;
            Leave = leave;
            EmployeeTimesheetValueIdsToDelete = employeeTimesheetValueIdsToDelete;
        }
        
        /// <summary>
        /// Leaves every collection null. Used when JSON or the approve model fills it in later.
        /// </summary>
        public DailyTimesheet()
        {
        }
    }
}
