/*
 * Fetches payroll setup details from the API: bank accounts, payroll or workplace giving,
 * KiwiSaver and superannuation. Each call passes its endpoint to ApiRequest.GetAsync with the
 * default API type, and the callback's type decides which model the reply is read into.
 */
using System;
using System.Collections.Generic;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Model.PayrollSetup;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public class PayrollSetup
    {
        /// <summary>
        /// Every endpoint here is a fixed path with no query parameters.
        /// </summary>
        private const string GET_BANK_ACCOUNT_DETAILS = "/app/v/1/dcbankaccountdetails";
        private const string GET_PAYROLL_GIVING_OR_WORKPLACE_GIVING_DETAILS = "/app/v/1/givings";
        private const string GET_KIWISAVER_DETAILS = "/app/v/1/kiwisaverdetails";
        private const string GET_SUPPERANNUATION_DETAILS = "/app/v/1/superannuationdetails";

        /// <summary>
        /// Bank accounts and givings arrive as lists, while KiwiSaver and superannuation each
        /// arrive as a single model.
        /// </summary>
        public static void GetBankAccountDetail(Action<IList<AccountBankDetailsModel>> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(GET_BANK_ACCOUNT_DETAILS, callback, errorHandler);
        }

        public static void GetGivingDetails(Action<IList<GivingDetailsModel>> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(string.Format(GET_PAYROLL_GIVING_OR_WORKPLACE_GIVING_DETAILS, DateTime.Today.ToDateStringForSubmit()), callback, errorHandler);
        }

        public static void GetKiwisaverDetails(Action<KiwiSaverDetailsModel> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(string.Format(GET_KIWISAVER_DETAILS, DateTime.Today.ToDateStringForSubmit()), callback, errorHandler);
        }

        public static void GetSuperannuationDetails(Action<SuperannuationDetailsModel> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(string.Format(GET_SUPPERANNUATION_DETAILS, DateTime.Today.ToDateStringForSubmit()), callback, errorHandler);
        }
    }
}
