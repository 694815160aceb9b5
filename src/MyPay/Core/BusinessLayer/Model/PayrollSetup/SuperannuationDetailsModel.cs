/*
 * Serializable fund details; the percentage and the member and plan numbers are all kept as text.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.PayrollSetup
{
	[Serializable]
	public class SuperannuationDetailsModel
	{
		public string FundName { get; set; }
		public string GuaranteedPercentage { get; set; }
		public string MemberNumber { get; set; }
		public string PlanNumber { get; set; }
	}
}
