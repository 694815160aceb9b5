/*
 * Serializable cost box with a code, name, level and id; ParentId is nullable, so a box may have
 * no parent.
 */
using System;

namespace MyPay.Common.Model.SmartTimesheet
{
    [Serializable]
    public class JobCostBox
    {
        public string Code { get; set; }
        public int CostBoxLevel { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }
    }
}
