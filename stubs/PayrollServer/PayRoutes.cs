// Stand-in for the payroll web API: the home summary and next pay date, the payroll summary over
// dates, payslips before or after one and emailing them, payroll setup, access and app version.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MyPay.Common.Model.Navigation;
using MyPay.Common.Model.Payslip;
using MyPay.Common.Model.Summary;

namespace PayrollServer
{
    public static class PayRoutes
    {
        private static readonly string[] DeductionCategories = { "Tax", "Deductions" };

        public static void Map(WebApplication app)
        {
            app.MapGet("/app/v/1/relevantdate/{date}/showAllLeaveTypes/{all}/summary.json", (HttpContext ctx, string date, int all) =>
            {
                var employee = Api.Caller(ctx);
                var day = Api.ParseDate(date);
                var summaries = LeaveRoutes.Summaries(employee, day, all == 1);
                return Api.Json(new SummaryInfo
                {
                    HeaderLeaveTypeId = summaries.Any(s => s.LeaveTypeId == 1) || summaries.Count == 0 ? 1 : summaries[0].LeaveTypeId,
                    LeaveSummaries = summaries,
                    NextPayDateInfo = NextPayDate(Api.Store.PayGroup(employee), day)
                });
            });

            app.MapGet("/app/v/1/relevantdate/{date}/nextpaydate.json", (HttpContext ctx, string date) =>
            {
                var employee = Api.Caller(ctx);
                return Api.Json(NextPayDate(Api.Store.PayGroup(employee), Api.ParseDate(date)));
            });

            app.MapGet("/app/v/2/payrollsummary", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var from = Api.QueryDate(ctx, "fromdate") ?? throw Api.Error(400, "The start date is required.");
                var to = Api.QueryDate(ctx, "todate") ?? throw Api.Error(400, "The end date is required.");
                if (from > to)
                {
                    throw Api.Error(400, "The start date must not be after the end date.");
                }
                var all = Api.Store.Payslips.Where(p => p.EmployeeId == employee.EmployeeId).ToList();
                var lines = all.Where(p => p.DCDate >= from && p.DCDate <= to).SelectMany(p => p.Lines).ToList();
                var earnings = lines.Where(l => l.Category == "Earnings").Sum(l => l.Amount);
                string warning = null;
                if (lines.Count == 0)
                {
                    warning = "No pay has been processed in this date range.";
                }
                else if (all.Min(p => p.DCDate) > from)
                {
                    warning = "Payroll data is available from " + all.Min(p => p.DCDate).ToString("d MMM yyyy") + ".";
                }
                return Api.Json(new
                {
                    TotalEarnings = (float)earnings,
                    Warning = warning,
                    Deductions = lines.Where(l => DeductionCategories.Contains(l.Category)).GroupBy(l => l.Name).Select(g => new
                    {
                        Name = g.Key,
                        Amount = (float)g.Sum(l => l.Amount),
                        Percentage = earnings == 0 ? 0f : (float)Math.Round(g.Sum(l => l.Amount) / earnings, 4)
                    }).ToList()
                });
            });

            app.MapGet("/app/v/1/paypacket/{id}/previous/{later}/getpayslip.json", (HttpContext ctx, int id, bool later) =>
            {
                var employee = Api.Caller(ctx);
                var payslips = Api.Store.Payslips.Where(p => p.EmployeeId == employee.EmployeeId).OrderBy(p => p.DCDate).ToList();
                var index = payslips.Count - 1;
                if (id != 0)
                {
                    index = payslips.FindIndex(p => p.PayPacketId == id);
                    if (index < 0)
                    {
                        throw Api.Error(404, "Payslip not found.");
                    }
                    index += later ? 1 : -1;
                }
                if (index < 0 || index >= payslips.Count)
                {
                    return Api.Json(new EmployeePayslip { IsLatest = index >= payslips.Count - 1, IsLast = index <= 0 });
                }
                var payslip = payslips[index];
                return Api.Json(new EmployeePayslip
                {
                    PayPacketId = payslip.PayPacketId,
                    DCDate = payslip.DCDate,
                    PEDate = payslip.PEDate,
                    IsLatest = index == payslips.Count - 1,
                    IsLast = index == 0,
                    Lines = payslip.Lines.Select(l => new PayslipLine
                    {
                        ComponentName = l.Name,
                        Category = new ComponentCategoryGroup { Name = l.Category },
                        ComponentAmount = l.Amount
                    }).ToList()
                });
            });

            app.MapPost("/app/v/1/paypacket/{id}/emailpayslip.json", (HttpContext ctx, int id) =>
            {
                var employee = Api.Caller(ctx);
                var payslip = Api.Store.Payslips.FirstOrDefault(p => p.PayPacketId == id && p.EmployeeId == employee.EmployeeId)
                    ?? throw Api.Error(404, "Payslip not found.");
                var password = Api.Header(ctx, "x-payslip-password") ?? employee.Password;
                if (password.Length < 6)
                {
                    throw Api.Error(400, "The payslip password must be at least 6 characters long.");
                }
                var body = string.Join("\n", payslip.Lines.Select(l => l.Category + ": " + l.Name + " " + l.Amount.ToString("0.00")));
                Api.Store.Mail(employee, "Your payslip for the period ending " + payslip.PEDate.ToString("d MMM yyyy"), body,
                    "Payslip_" + employee.Code + "_" + payslip.PEDate.ToString("yyyyMMdd") + ".pdf", password);
                return Api.Text("Payslip sent to " + employee.Email);
            });

            app.MapGet("/app/v/1/dcbankaccountdetails", (HttpContext ctx) => Api.Json(Api.Caller(ctx).BankAccounts ?? new Newtonsoft.Json.Linq.JArray()));
            app.MapGet("/app/v/1/givings", (HttpContext ctx) => Api.Json(Api.Caller(ctx).Givings ?? new Newtonsoft.Json.Linq.JArray()));
            app.MapGet("/app/v/1/kiwisaverdetails", (HttpContext ctx) => Api.Json(Api.Caller(ctx).KiwiSaver));
            app.MapGet("/app/v/1/superannuationdetails", (HttpContext ctx) => Api.Json(Api.Caller(ctx).Superannuation));

            app.MapGet("/app/v/1/MyPayAccess", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return Api.Json(new MyPayAccessInfo
                {
                    HasAccessToNewTimesheets = Api.Store.PayGroup(employee).UseNewTimesheet,
                    HasAccessToViewReporteePersonalDetails = employee.ViewReporteeDetails && Api.Store.DirectReportees(employee).Any(),
                    PersonalDetailsFormTemplateId = Api.Store.Company.PersonalDetailsFormTemplateId,
                    PayrollDetailsFormTemplatedId = Api.Store.Company.PayrollDetailsFormTemplateId
                });
            });

            app.MapGet("/app/v/1/latestmypayversion", () => Api.Text(Api.Store.LatestVersion));
        }

        /// <summary>
        /// The pay period whose pay day is the first on or after the day, from the pay group's
        /// calendar: weekly, fortnightly and four-weekly periods count from the anchor date,
        /// monthly ones run by calendar month and bi-monthly ones by half month.
        /// </summary>
        public static NextPayDateInfo NextPayDate(PayGroup group, DateTime day)
        {
            var start = PeriodStart(group, day);
            var previous = PeriodStart(group, start.AddDays(-1));
            if (PeriodEnd(group, previous).AddDays(group.PayDayOffset) >= day)
            {
                start = previous;
            }
            while (PeriodEnd(group, start).AddDays(group.PayDayOffset) < day)
            {
                start = PeriodEnd(group, start).AddDays(1);
            }
            var end = PeriodEnd(group, start);
            return new NextPayDateInfo
            {
                NextDCDate = end.AddDays(group.PayDayOffset),
                NextPPEDate = end,
                PayFrequency = (NextPayDateInfo.PayFrequencyType)group.PayFrequency,
                PPStartDate = start
            };
        }

        private static int PeriodDays(PayGroup group)
        {
            switch ((NextPayDateInfo.PayFrequencyType)group.PayFrequency)
            {
                case NextPayDateInfo.PayFrequencyType.Weekly: return 7;
                case NextPayDateInfo.PayFrequencyType.Fortnightly: return 14;
                case NextPayDateInfo.PayFrequencyType.FourWeekly: return 28;
                default: return 0;
            }
        }

        private static DateTime PeriodStart(PayGroup group, DateTime day)
        {
            var length = PeriodDays(group);
            if (length > 0)
            {
                var periods = (int)Math.Floor((day - group.AnchorDate).TotalDays / length);
                return group.AnchorDate.AddDays(periods * length);
            }
            if (group.PayFrequency == (int)NextPayDateInfo.PayFrequencyType.BiMonthly && day.Day > 15)
            {
                return new DateTime(day.Year, day.Month, 16);
            }
            return new DateTime(day.Year, day.Month, 1);
        }

        private static DateTime PeriodEnd(PayGroup group, DateTime start)
        {
            var length = PeriodDays(group);
            if (length > 0)
            {
                return start.AddDays(length - 1);
            }
            if (group.PayFrequency == (int)NextPayDateInfo.PayFrequencyType.BiMonthly && start.Day == 1)
            {
                return new DateTime(start.Year, start.Month, 15);
            }
            return new DateTime(start.Year, start.Month, 1).AddMonths(1).AddDays(-1);
        }
    }
}
