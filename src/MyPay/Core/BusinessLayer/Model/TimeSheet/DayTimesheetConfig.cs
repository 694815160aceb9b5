/*
 * Carries a single DateTime, Day, and no other state.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    public class DayTimesheetConfig
    {
        public DateTime Day { get; set; }
    }
}
