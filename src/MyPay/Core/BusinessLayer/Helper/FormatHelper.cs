/*
 * Builds number formats with fixed separators and grouping, independent of the device culture, and
 * holds the date pattern for leave requests. Each method returns a new instance, so a caller can
 * change it without affecting others.
 */
using System.Globalization;

namespace MyPay.Core.BusinessLayer.Helper
{
    public class FormatHelper
    {
        /// <summary>
        /// Pads the day to two digits, unlike FromToDateFormat.
        /// </summary>
        public const string LeaveRequestDateFormat = "dd MMM yyyy";

        /// <summary>
        /// With the "C" format specifier, -1234.5m gives "-$1,234.50".
        /// </summary>
        public static NumberFormatInfo GetMoneyFormat()
        {
            var numberFormat = new NumberFormatInfo();
            numberFormat.CurrencyDecimalDigits = 2;
            numberFormat.CurrencyDecimalSeparator = ".";
            numberFormat.CurrencyGroupSeparator = ",";
            // Groups every three digits left of the separator, e.g. 1234567 becomes "1,234,567".
            numberFormat.CurrencyGroupSizes = new[] { 3 };
            numberFormat.CurrencySymbol = "$";

            //http://msdn.microsoft.com/en-us/library/system.globalization.numberformatinfo.currencynegativepattern(v=vs.80).aspx
            numberFormat.CurrencyNegativePattern = 1; //-$n

            return numberFormat;
        }

        /// <summary>
        /// With the "N" format specifier, 1234567.891m gives "1,234,567.89" and negatives get a
        /// leading minus.
        /// </summary>
        public static NumberFormatInfo GetDecimalFormat()
        {
            var numberFormat = new NumberFormatInfo();
            numberFormat.NumberDecimalDigits = 2;
            numberFormat.NumberDecimalSeparator = ".";
            numberFormat.NumberGroupSeparator = ",";
            numberFormat.NumberGroupSizes = new[] { 3 };

            numberFormat.NumberNegativePattern = 1; //-n

            return numberFormat;
        }
    }
}
