/*
 * Serializable membership flag with employee and employer percentages held as strings.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.PayrollSetup
{
	[Serializable]
	public class KiwiSaverDetailsModel
	{
		public string EmployeePercentage { get; set; }
		public string EmployerPercentage { get; set; }
		public bool IsKiwiSaverMember { get; set; }
	}
}
