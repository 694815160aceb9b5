/*
 * Minimal employee listing entry: display name, code, integer person id and a terminated flag.
 */
namespace MyPay.Common.Model.WhitePages
{
    public class EmployeeInfo
    {
        public string DisplayName { get; set; }
        public string Code { get; set; }
        public int PersonId { get; set; }
        public bool Terminated { get; set; }
    }
}
