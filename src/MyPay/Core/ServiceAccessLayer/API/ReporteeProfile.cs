/*
 * Fetches a reportee list from the MyPay API for a given target and template id.
 */
using System;
using System.Collections.Generic;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Model.ReporteeProfile;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public class ReporteeProfile
    {
        private const string API_GET_REPORTEES = "/app/v/1/reporteelist?target={0}&templateid={1}";

        public static void GetListEmployeeReportee(int templateId, int reporteeTarget, Action<IList<EmployeeReportee>> callback, Func<Exception, string, bool> errorHandler)
        {
            // reporteeTarget fills target ({0}) and templateId fills templateid ({1}), which is
            // the reverse of the parameter order.
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_REPORTEES, reporteeTarget, templateId), callback, errorHandler, ApiRequest.ApiType.MyPay);
        }
    }
}
