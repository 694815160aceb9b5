using System.Globalization;

namespace MyPay.Core.BusinessLayer.Helper
{
    /// <summary>
    /// Fixed invariant formats, so output does not depend on the device culture.
    /// </summary>
    public class FormatHelper
    {
        public const string LeaveRequestDateFormat = "dd MMM yyyy";

        /// <summary>
        /// Use with "C". Example: -1234.5 gives -$1,234.50.
        /// </summary>
        public static NumberFormatInfo GetMoneyFormat()
        {
            var mNumberFormat = new NumberFormatInfo();
            mNumberFormat.CurrencyDecimalDigits = 2;
            mNumberFormat.CurrencyDecimalSeparator = ".";
            mNumberFormat.CurrencyGroupSeparator = ",";
            mNumberFormat.CurrencyGroupSizes = new[] { 3 };
            mNumberFormat.CurrencySymbol = "$";

            //http://msdn.microsoft.com/en-us/library/system.globalization.numberformatinfo.currencynegativepattern(v=vs.80).aspx
            mNumberFormat.CurrencyNegativePattern = 1; //-$n

            return mNumberFormat;
        }

        /// <summary>
        /// Use with "N". Example: -1234.5 gives -1,234.50.
        /// </summary>
        public static NumberFormatInfo GetDecimalFormat()
        {
            var mNumberFormat = new NumberFormatInfo();
            mNumberFormat.NumberDecimalDigits = 2;
            mNumberFormat.NumberDecimalSeparator = ".";
            mNumberFormat.NumberGroupSeparator = ",";
            mNumberFormat.NumberGroupSizes = new[] { 3 };

            mNumberFormat.NumberNegativePattern = 1; //-n

            return mNumberFormat;
        }
    }
}
