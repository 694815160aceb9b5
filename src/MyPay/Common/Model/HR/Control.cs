/*
 * Holds the exact strings that name the UI kind and the value kind of HR form controls. Code
 * compares a control's type text against these so the literals are not repeated.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.HR
{
    public static class ControlUIType {
        // UI Types of Controls
        public const String Group = "Group";
        /// <summary>
        /// Several names contain spaces, so a match needs the exact text, for example "Text Field"
        /// and not "TextField".
        /// </summary>
        public const String TextField = "Text Field";
        public const String TextArea = "Text Area";
        public const String Combobox = "Combobox";
        public const String Checkbox = "Checkbox";
        public const String RadioGroup = "Radio Group";
        public const String DatePicker = "Date Picker";
        public const String Grid = "Grid";
        public const String Hyperlink = "Hyperlink";
        public const String Listbox = "Listbox";
        public const String ItemSelector = "Item Selector";
        /// <summary>
        /// "Radio" and "Radio Group" are separate kinds, as are "Group", "Bound Group" and "Filter
        /// Group".
        /// </summary>
        public const String Radio = "Radio";
        public const String FormBuilder = "Form Builder";
        public const String RichText = "Rich Text";
        public const String BoundGroup = "Bound Group";
        public const String BoundGrid = "Bound Grid";
        public const String FilterGroup = "Filter Group";
        public const String SelectionLists = "Selection Lists";
        public const String TimePicker = "Time Picker";
        /// <summary>
        /// "No Group" is a kind of its own, not an empty or null value.
        /// </summary>
        public const String NoGroup = "No Group";
    }

    /// <summary>
    /// Names the kind of value a control holds, separate from how the control is drawn.
    /// </summary>
    public static class ControlValueType {
        // Value Types of Controls
        public const String TextType = "Text";
        public const String EmailType = "Email";
        public const String DateType = "Date";
        public const String TimeType = "Time";
        public const String ListType = "List";
        public const String BooleanType = "Boolean";
        public const String HyperlinkType = "Hyperlink";
        public const String IntegerType = "Integer";
        public const String DecimalType = "Decimal";
        public const String MoneyType = "Money";
        public const String PercentageType = "Percentage";
        public const String IRDNumberType = "IRD Number";
        public const String BankAccountNumberType = "Bank Account Number";
        /// <summary>
        /// The text includes the parentheses, "Rate (5dp)", and must match them exactly.
        /// </summary>
        public const String Rate5dpType = "Rate (5dp)";
        public const String TFNNumberType = "TFN Number";
        public const String ABNNumberType = "ABN Number";
    }
}
