using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.PersonalDetails
{
    /// <summary>
    /// This is one control of the profile details, or a group of them when Type is Group.
    /// </summary>
    [Serializable]
    public class FormControlViewModel
    {
        public enum ControlType
        {
            Field,
            Group
        }

        public ControlType Type { get; set; }
        public string Name { get; set; }
        public IList<FormControlViewModel> Controls { get; set; }
    }
}
