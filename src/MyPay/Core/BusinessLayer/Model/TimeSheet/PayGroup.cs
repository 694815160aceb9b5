/*
 * Pay group id and name pair.
 */
namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    public class PayGroup
    {
        public string PayGroupId { get; set; }
        public string PayGroupName { get; set; }
    }
}
