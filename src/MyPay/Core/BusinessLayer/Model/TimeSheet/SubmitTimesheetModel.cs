/*
 * Serializable submission pairing one daily timesheet with the codes of the employees it applies
 * to.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class SubmitTimesheetModel
    {
        public DailyTimesheet DailyTimesheet { get; set; }
        public IList<string> EmployeeCodes { get; set; }
        /// <summary>
        /// Both arguments are stored as given, so later changes to the list show up in the model.
        /// </summary>
        public SubmitTimesheetModel(DailyTimesheet dailyTimesheet, IList<string> employeeCodes)
        {
            DailyTimesheet = dailyTimesheet;
            EmployeeCodes = employeeCodes;
        }
    }
}
