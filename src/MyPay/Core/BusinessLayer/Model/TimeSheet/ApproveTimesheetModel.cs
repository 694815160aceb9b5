using System;
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    /// <summary>
    /// Class for approve timesheet model.
    /// </summary>
    [Serializable]
    public class ApproveTimesheetModel
    {
        /// <summary>
        /// Gets or sets the employee codes.
        /// </summary>
        /// <value>The employee codes.</value>
        public IList<string> EmployeeCodes { get; set; }

        /// <summary>
        /// Gets or sets the daily timesheet.
        /// </summary>
        /// <value>The daily timesheet.</value>
        public DailyTimesheet DailyTimesheet { get; set; }

        /// <summary>
        /// Starts with an empty code list and an empty timesheet, so callers can add to them
        /// without null checks.
        /// </summary>
        public ApproveTimesheetModel()
        {
            EmployeeCodes = new List<string>();
            DailyTimesheet = new DailyTimesheet();
        }
    }
}
