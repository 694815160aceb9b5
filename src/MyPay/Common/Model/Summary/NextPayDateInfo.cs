/*
 * Holds PPStartDate, NextPPEDate, NextDCDate and a pay frequency. From these it derives a
 * frequency label for display and two whole-day counts.
 */
using System;


namespace MyPay.Common.Model.Summary
{
    [Serializable]
    public class NextPayDateInfo
    {
        public DateTime NextDCDate { get; set; }
        public DateTime NextPPEDate { get; set; }
        public PayFrequencyType PayFrequency { get; set; }
        public DateTime PPStartDate { get; set; }

        /// <summary>
        /// Values start at 1, so a default PayFrequency of 0 has no name and falls to the default
        /// branch below.
        /// </summary>
        public enum PayFrequencyType
        {
            Weekly = 1,
            Fortnightly = 2,
            BiMonthly = 3,
            Monthly = 4,
            FourWeekly = 5
        }

        /// <summary>
        /// Any value outside the five named members yields empty text, not an exception.
        /// </summary>
        public string GetPayFrequencyDisplay()
        {
            switch (PayFrequency)
            {
                case PayFrequencyType.Weekly: return "Weekly";
                case PayFrequencyType.Fortnightly: return "Fortnightly";
                case PayFrequencyType.BiMonthly: return "Bi-Monthly";
                case PayFrequencyType.Monthly: return "Monthly";
                case PayFrequencyType.FourWeekly: return "Four Weekly";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The count is inclusive. A start on day 1 and an end on day 14 of a month give 13 + 1 =
        /// 14. TimeSpan.Days truncates, so any time-of-day part that leaves less than a full day is
        /// dropped.
        /// </summary>
        public int GetDaysInPeriod()
        {
            return NextPPEDate.Subtract(PPStartDate).Days + 1;
        }

        /// <summary>
        /// Counts whole days from local midnight today to NextDCDate, clamped to 0 once that date
        /// has passed. A gap of 2.5 days gives 2, and a date three days back gives 0 rather than
        /// -3.
        /// </summary>
        public int GetDaysRemaining()
        {
            return Math.Max((NextDCDate.Subtract(DateTime.Today)).Days, 0);
        }
    }
}
