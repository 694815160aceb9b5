/*
 * Serializable id and display name of a cost box.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class HomeCostBoxInfo
    {
        public string DisplayName { get; set; }
        public int Id { get; set; }
    }
}
