namespace MyPay.Core.BusinessLayer.Shared
{
    /// <summary>
    /// The pages of the home pager, by position in the order they are added.
    /// </summary>
    public enum LandingPage
    {
        Summary = 0,
        Leave = 1,
        PublicHoliday = 2,
        PayrollSummary = 3
    }
}
