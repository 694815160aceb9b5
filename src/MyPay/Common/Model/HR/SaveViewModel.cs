using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.HR
{
    /// <summary>
    /// These are the changed values of a form, saved as at relevantDate. The lower-case names are
    /// those the data carries.
    /// </summary>
    [Serializable]
    public class SaveViewModel
    {
        public IList<ValueModel> formValues { get; set; }
        public DateTime relevantDate { get; set; }
    }

    /// <summary>
    /// This is one changed value, for the control whose DatasourceId is dId.
    /// </summary>
    [Serializable]
    public class ValueModel
    {
        public int dId { get; set; }
        public string value { get; set; }
    }
}
