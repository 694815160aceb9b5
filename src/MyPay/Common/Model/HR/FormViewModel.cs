using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.HR
{
    /// <summary>
    /// This is a form template filled with one person's values.
    /// </summary>
    [Serializable]
    public class FormViewModel
    {
        public IList<ControlViewModel> Controls { get; set; }
    }
}
