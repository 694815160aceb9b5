/*
 * Requests a payroll summary for a date range from the MyPay API and models the reply: total
 * earnings, a warning text and a list of deductions, each able to format itself for display.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Core
{
    public static class PayrollSummary
    {
        private const string GET_PAYROLL_SUMMARY_INFO = "/app/v/2/payrollsummary?fromdate={0}&todate={1}";

        public static void GetPayrollSummary(DateTime startDate, DateTime endDate, Action<PayrollSummaryInfo> callback, Func<Exception, string, bool> errorHandler)
        {
            // Both dates are formatted by ToDateTimeSqlFormat into fromdate and todate, and the
            // reply reaches callback as a PayrollSummaryInfo.
            API.ApiRequest.GetAsync(string.Format(GET_PAYROLL_SUMMARY_INFO, startDate.ToDateTimeSqlFormat(), endDate.ToDateTimeSqlFormat()), callback, errorHandler, API.ApiRequest.ApiType.MyPay);
        }
    }

    public class PayrollSummaryInfo
    {
        public float TotalEarnings;
        public string Warning;
        public IList<DeductionInfo> Deductions;
        public string DisplayTotalEarningsString()
        {
            // Always two decimal places, so 1234.5 becomes "$1,234.50" and zero "$0.00".
            return "$" + String.Format("{0:#,##0.00}", TotalEarnings);
        }
    }

    public class DeductionInfo
    {
        public string Name;
        public float Amount;
        public float Percentage;
        public string ToPercentageString()
        {
            // Percentage is held as a fraction and scaled by 100, so 0.25 shows as "25%"; the
            // number uses default float formatting in the current culture.
            return (Percentage * 100f).ToString() + "%";
        }
        public string DisplayAmountString()
        {
            // The amount is rounded to a whole dollar, so 12.6 becomes "$13", and zero becomes
            // "$0".
            return "$" + String.Format("{0:#,##0}", Amount);
        }
    }
}
