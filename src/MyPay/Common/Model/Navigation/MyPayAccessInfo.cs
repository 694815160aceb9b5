using System;

namespace MyPay.Common.Model.Navigation
{
    /// <summary>
    /// This says what the signed-in user may reach, and which form templates hold their personal
    /// and payroll details.
    /// </summary>
    [Serializable]
    public class MyPayAccessInfo
    {
        public bool HasAccessToNewTimesheets { get; set; }
        public bool HasAccessToViewReporteePersonalDetails { get; set; }
        public int PersonalDetailsFormTemplateId { get; set; }
        public int PayrollDetailsFormTemplatedId { get; set; }
    }
}
