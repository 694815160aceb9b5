/*
 * Serializable request naming the pay run to notify about.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class NotifyTimesheetModel
    {
        public int PayRunId { get; set; }
    }
}
