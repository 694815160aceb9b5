using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.SmartTimesheet
{
    /// <summary>
    /// These are the job cost boxes of one level of the hierarchy.
    /// </summary>
    [Serializable]
    public class JobCostBoxLevel
    {
        public int Level { get; set; }
        public string Name { get; set; }
        public IList<JobCostBox> JobCostBoxes { get; set; }
    }
}
