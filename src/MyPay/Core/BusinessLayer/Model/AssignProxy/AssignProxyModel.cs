/*
 * Serializable proxy assignment holding a start date, an end date and the proxy person's id, all
 * set through the constructor.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.AssignProxy
{
    [Serializable]
    public class AssignProxyModel
    {
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public Int32 proxyPersonId { get; set; }

        /// <summary>
        /// PersonId is stored in proxyPersonId; the dates are stored as given, without an order
        /// check.
        /// </summary>
        public AssignProxyModel(DateTime StartDate, DateTime EndDate, Int32 PersonId)
        {
            startDate = StartDate;
            endDate = EndDate;
            proxyPersonId = PersonId;
        }
    }
}
