/*
 * Serializable bank account entry for payroll setup; the amount and codes are kept as strings next
 * to a direct-credit-balance flag.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.PayrollSetup
{
    [Serializable]
    public class AccountBankDetailsModel
    {
        public string BankAccountNumber { get; set; }
        public string Code { get; set; }
        public string DcAmount { get; set; }
        public bool IsDirectCreditBalance { get; set; }
        public string Particulars { get; set; }
        public string Reference { get; set; }
    }
}
