/*
 * Contact and role details for one employee: name, position, department, location, email, mobile
 * and work phone, all as strings.
 */
namespace MyPay.Common.Model.WhitePages
{
    public class EmployeeDetailData
    {
        public string Department { get; set; }
        public string Email { get; set; }
        public string Location { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string Position { get; set; }
        public string WorkPhone { get; set; }
    }
}
