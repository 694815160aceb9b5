/*
 * Minimal employee entry for choosing a proxy; its text form is the person's full name.
 */
using System;
using System.Text;

namespace MyPay.Core.BusinessLayer.Model.AssignProxy
{
    public class EmployeeAssignProxy
    {
        public string EmployeeCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Int32 PersonId { get; set; }

        /// <summary>
        /// Gives "First Last"; a null part adds nothing, so a missing last name leaves a trailing
        /// space.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(FirstName);
            sb.Append(" ");
            sb.Append(LastName);
            return sb.ToString();
        }
    }
}
