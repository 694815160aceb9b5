/*
 * Wraps two MyPay API calls for proxies: listing the proxies available to a person over a date
 * range, and posting a proxy assignment.
 */
using System;
using System.Collections.Generic;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Model.AssignProxy;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public class AssignProxy
    {
        private const string API_GET_ASSIGN_PROXY = "/app/v/1/availableproxy?personid={0}&startdate={1}&enddate={2}";
        private const string API_ASSIGN_PROXY = "/app/v/1/assignproxy";
        public static void GetListAssignProxy(int personId, DateTime startDate, DateTime endDate, Action<IList<EmployeeAssignProxy>> callback, Func<Exception, string, bool> errorHandler)
        {
            // Both dates are rendered by ToDateStringForSubmit, and the person id uses default
            // integer formatting.
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_ASSIGN_PROXY, personId, startDate.ToDateStringForSubmit(), endDate.ToDateStringForSubmit()), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void CallAssignProxy(AssignProxyModel assignProxyModel, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The string type argument makes the reply reach callback as a string; null fills
            // PostAsync's fifth argument.
            Core.API.ApiRequest.PostAsync<string>(API_ASSIGN_PROXY, assignProxyModel, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }
    }
}
