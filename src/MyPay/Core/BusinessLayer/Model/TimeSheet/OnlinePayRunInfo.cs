/*
 * Serializable pay run summary with pay group, period dates, status and lock flags, and two
 * read-only properties that build display text. Ids are held as strings.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class OnlinePayRunInfo
    {
        /// <summary>
        /// Plain field rather than a property; it starts false and tracks selection state.
        /// </summary>
        public bool Checked;

        public DateTime PeriodStartDate { get; set; }
        public string PayGroupId { get; set; }
        public string Id { get; set; }
        public bool IsManual { get; set; }
        public bool Locked { get; set; }
        public string PayGroup { get; set; }
        public string PayPeriodId { get; set; }
        public DateTime PeriodEndDate { get; set; }
        public string Status { get; set; }
        public bool UseNewTimesheet { get; set; }
        public string Company { get; set; }

        public OnlinePayRunInfo()
        {
            Checked = false;
        }

        public string FormattedPpe
        {
            // Gives "PE ", the period end date formatted as in FromToDateFormat, then ", Pay Run "
            // and the Id; this matches MyPayConstants.FormatSelectPayRun, which it does not use.
            get { return string.Format("PE {0}, Pay Run {1}", PeriodEndDate.ToString("d MMM yyyy"), Id); }
        }

        public string FormattedPayGroup
        {
            // Same text as MyPayConstants.FormatSelectPayGroup; a null PayGroup gives "Pay Group:
            // ".
            get { return string.Format("Pay Group: {0}", PayGroup); }
        }
    }
}
