/*
 * Shared constants for the pay app, grouped in nested classes. The groups cover cost-box name
 * delimiters, user-facing warnings about unavailable pay types and costings, and the texts and
 * store targets for the new-version prompt. Top-level members hold image file limits, leave type
 * ids, unit words and the format strings that build dates and pay-run labels.
 */
namespace MyPay.Core.BusinessLayer.Constants
{
    public static class MyPayConstants
    {
        public static class Costing
        {
            /// <summary>
            /// Either delimiter can separate levels in a cost box path;
            /// MessageHelper.GetCostingLeafName takes the part after the last one, so "A -&gt; B
            /// -&gt; C" gives "C".
            /// </summary>
            public const string CostBoxNameArrowDelimiter = "->";
            public const string CostBoxNameChevronDelimiter = ">>";
        }

        public static class Messages
        {
            public const string RemoveTypeOfPay = "Please remove this entry as the pay type is not available.";
            public const string RemoveCosting = "Please remove this entry as the costing is not available.";
            /// <summary>
            /// The plural form is for a manager over several reportees and the singular form for
            /// one reportee; each warning ends with a colon so the list of unavailable items can
            /// follow it.
            /// </summary>
            public const string ReporteesTypeOfPayUnavailable = "The following type of pay(s) are not available at the moment. Please ask your reportee(s) to remove the row(s) and save/submit:";
            public const string ReporteeTypeOfPayUnavailable = "The following type of pay(s) are not available at the moment. Please ask your reportee to remove the row(s) and save/submit:";
            public const string TypeOfPayUnavailable = "The following type of pay(s) are not available at the moment. Please remove the row(s) and save/submit:";
            public const string CostBoxUnavailable = "The following costing(s) are not available at the moment. Please remove/edit the row(s) and save/submit:";
            public const string ReporteeCostBoxUnavailable = "The following costing(s) are not available at the moment. Please ask your reportee(s) to remove/edit the row(s) and save/submit:";
        }

        public static class VersionNotification
        {
            /// <summary>
            /// Info.plist key whose value is the iOS app's short version string, the form compared
            /// by MyPayVersionHelper.IsUpdateAvailable.
            /// </summary>
            public const string NSBundleKey = "CFBundleShortVersionString";
            public const string Title = "New Version Available";
            public const string Text = "Your MyPay version is not up to date. We strongly advise updating as these updates bring new features and fixes.";
            public const string AppleStoreButtonText = "Open Apple Store";
            public const string PlayStoreButtonText = "Open Play Store";
            public const string CancelButtonText = "Cancel";
            public const int MyPayITunesId = 898099279;
            /// <summary>
            /// A market: URI opens the listing in the Play Store app instead of a browser.
            /// </summary>
            public const string PlayStoreURI = "market://details?id=com.selvavan.mypay";
        }

        public const string ImageFileName = "SelvavanLeaveRequestAttachment.jpg";
        public const string GrayScaleFileName = "GrayScaleImage.jpg";
        /// <summary>
        /// 10 * 1024 * 1024 = 10485760 bytes.
        /// </summary>
        public const long ImageMaxSize = 10485760L; // 10 Mega byte
        public const string AnnualLeaveTypeName = "Annual Leave";
        public const string Days = "Days";
        public const string Hours = "Hours";
        public const string Weeks = "Weeks";
        /// <summary>
        /// Each leave kind matches two ids, so callers must test whether an id is in the array
        /// rather than compare with a single value.
        /// </summary>
        public static readonly int[] AnnualLeaveTypeIds = { 1, 183 };
        public static readonly int[] SickLeaveTypeIds = { 2, 184 };
        public const int NewLeaveRequestId = 0;
        /// <summary>
        /// Takes two dates already formatted, normally with FromToDateFormat.
        /// </summary>
        public const string FromToDateString = "From {0} to {1}";
        /// <summary>
        /// Day without a leading zero, abbreviated month name, four-digit year; month names follow
        /// the culture used when formatting.
        /// </summary>
        public const string FromToDateFormat = "d MMM yyyy";
        /// <summary>
        /// Same pattern that OnlinePayRunInfo.FormattedPpe writes inline, so the two must change
        /// together.
        /// </summary>
        public const string FormatSelectPayRun = "PE {0}, Pay Run {1}";
        public const string FormatSelectPayGroup = "Pay Group: {0}";
        /// <summary>
        /// 12-hour clock with no leading zero on the hour, followed by the AM/PM designator.
        /// </summary>
        public const string DateTimeFormat = "dd/MMM/yyyy h:mm tt";
        public const string DMYDateFormat = "d/M/yyyy";

        public enum ScaleType
        {
            Small,
            Medium,
            Large,
            Original,
        }
    }
}
