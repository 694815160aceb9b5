/*
 * A reportee of the current user, built from a display name and person id, with its other fields
 * set afterwards.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.ReporteeProfile
{
	public class EmployeeReportee
	{
		/// <summary>
		/// Only the name and id are set here; dates stay DateTime.MinValue and numbers zero until
		/// assigned.
		/// </summary>
		public EmployeeReportee(string displayName, int personId)
		{
			DisplayName = displayName;
			PersonId = personId;
		}

		public string DisplayName { get; set; }
		public string Code { get; set; }
		public int PersonId { get; set;}
		public int EmployeeId { get; set; }
		public bool Terminated { get; set; }
		public DateTime TerminationDate { get; set; }
		public DateTime DateOfBirth { get; set; }
		/// <summary>
		/// Formatting the object as text shows only the display name.
		/// </summary>
		public override string ToString()
		{
			return DisplayName;
		}
	}
}
