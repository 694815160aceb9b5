using System;

namespace MyPay.Common.Model.LeaveRequest
{
    /// <summary>
    /// This is a country whose public holidays can be shown. Default marks the one selected.
    /// </summary>
    [Serializable]
    public class CountryInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Default { get; set; }
    }
}
