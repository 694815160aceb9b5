using System;

namespace MyPay.Common.Model.Payslip
{
    /// <summary>
    /// This is the category a payslip line falls in. Two categories with the same name are the
    /// same category, since each line brings its own copy.
    /// </summary>
    [Serializable]
    public class ComponentCategoryGroup
    {
        public static readonly ComponentCategoryGroup NetPay = new ComponentCategoryGroup { Name = "Net Pay" };

        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ComponentCategoryGroup other && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }
    }
}
