namespace MyPay.AndroidApp.Fragments.Dialogs
{
    /// <summary>
    /// Defines a callback when a date range is selected
    /// </summary>
    public interface IOnDateRangeSelectedListener
    {
        /// <summary>
        /// The start and end dates arrive as separate day, month and year parts.
        /// </summary>
        void OnDateRangeSelected(int startDay, int startMonth, int startYear,
                                 int endDay, int endMonth, int endYear);
    }
}
