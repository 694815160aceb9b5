/*
 * Serializable name-and-amount pair, with the amount held as text.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.PayrollSetup
{
	[Serializable]
	public class GivingDetailsModel
	{
		public string Name { get; set; }
		public string Amount { get; set; }
	}
}
