using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.HR
{
    /// <summary>
    /// This is one control of a form template, or a group of them. ControlType holds a
    /// ControlUIType and ValueType a ControlValueType. DatasourceId names the field that a saved
    /// value goes back to.
    /// </summary>
    [Serializable]
    public class ControlViewModel
    {
        public int DatasourceId { get; set; }
        public string Label { get; set; }
        public string ControlType { get; set; }
        public string ValueType { get; set; }
        public string Value { get; set; }
        public bool Mandatory { get; set; }
        public bool ReadOnly { get; set; }
        public ControlConfig Config { get; set; }
        public IList<ControlViewModel> Controls { get; set; }
    }

    /// <summary>
    /// This holds the options of a list control, each a pair of the stored value [0] and the
    /// label shown [1].
    /// </summary>
    [Serializable]
    public class ControlConfig
    {
        public IList<string[]> ComboOptions { get; set; }
    }
}
