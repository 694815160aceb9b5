using System;

namespace MyPay.Common.Model.LeaveRequest
{
    /// <summary>
    /// This is one public holiday. AtDate is the date as the server sends it; the other dates and
    /// flags are worked out on the device for the list.
    /// </summary>
    [Serializable]
    public class PublicHolidayInfo
    {
        public string Name { get; set; }
        public string AtDate { get; set; }
        public bool Regional { get; set; }
        public bool Transferred { get; set; }
        public DateTime Date { get; set; }
        public string FormattedDate { get; set; }
        public string DayCounter { get; set; }
        public bool IsPassed { get; set; }
        public bool IsClosestEvent { get; set; }
        public bool IsInCurrentYear { get; set; }
        public bool IsInFutureYear { get; set; }
        public bool SeparateItem { get; set; }
    }
}
