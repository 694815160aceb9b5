/*
 * Wrapper that holds a single EmployeeDetailData instance.
 */
using MyPay.Common.Model;

namespace MyPay.Common.Model.WhitePages
{
    public class EmployeeDetail
    {
        public EmployeeDetailData EmployeeDetailData { get; set; }
    }
}
