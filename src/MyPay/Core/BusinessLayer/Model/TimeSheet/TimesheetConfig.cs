/*
 * Serializable timesheet setup: settings per day, the home and job cost box trees, and the
 * available pay components.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class TimesheetConfig
    {
        public IList<DayTimesheetConfig> Days { get; set; }
        /// <summary>
        /// A ChildrenModel tree, the kind CostingHelper flattens into its active leaves.
        /// </summary>
        public ChildrenModel HomeCostBox { get; set; }
        public ChildrenModel JobCostBox { get; set; }
        public IList<PayComponent> PayComponents { get; set; }
    }
}
