/*
 * Serializable request carrying the ids of timesheet values to delete.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class EmployeeTimesheetDeleteModel
    {
        public List<int> EmployeeTimesheetValueIdsToDelete { get; set; }
        public EmployeeTimesheetDeleteModel()
        {
            // Starts empty, so callers can add ids at once without a null check.
            EmployeeTimesheetValueIdsToDelete = new List<int>();
        }
    }
}
