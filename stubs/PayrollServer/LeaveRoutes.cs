// Stand-in for the payroll web API: leave balances worked out from entitlements and requests,
// leave requests (new, update, approve, withdraw, documents), work patterns, public holidays and
// proxy approvers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.PushNotification;
using MyPay.Common.Model.Summary;
using Newtonsoft.Json.Linq;

namespace PayrollServer
{
    public static class LeaveRoutes
    {
        private static readonly int[] AnnualLeaveTypeIds = { 1, 183 };

        public static void Map(WebApplication app)
        {
            app.MapGet("/app/v/1/showAllLeaveTypes/{all}/leavebalance.json", (HttpContext ctx, int all) =>
                Api.Json(Summaries(Api.Caller(ctx), DateTime.Today, all == 1)));

            app.MapGet("/app/v/1/leaverequest", (HttpContext ctx) => LeaveRequests(ctx));

            app.MapPost("/app/v/1/newleaverequest", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var posted = await Api.Body<MyPayLeaveRequest>(ctx) ?? throw Api.Error(400, "The leave request is missing.");
                var employee = posted.EmployeeId == 0 ? caller : Api.Store.Employee(posted.EmployeeId);
                if (employee != caller && !Api.Store.MayApprove(caller, employee))
                {
                    throw Api.Error(403, "Access denied. You cannot request leave for this employee.");
                }
                if (posted.Id != 0)
                {
                    throw Api.Error(400, "A new leave request must not have an id.");
                }
                var request = new LeaveRequest { Id = Api.Store.NewId(), EmployeeId = employee.EmployeeId, Status = LeaveStatus.Pending.ToString() };
                Fill(request, posted, employee);
                Api.Store.LeaveRequests.Add(request);
                NotifyManager(employee, PushNotificationType.PendingLeave, "Leave request", employee.Name + " has requested " + Describe(request) + ".", request.Id);
                return Api.Json(Reply(request, employee));
            });

            app.MapPost("/app/v/1/updateleaverequest", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var posted = await Api.Body<MyPayLeaveRequest>(ctx) ?? throw Api.Error(400, "The leave request is missing.");
                var request = Find(posted.Id);
                var employee = Api.Store.Employee(request.EmployeeId);
                var isOwner = employee == caller;
                if (!isOwner && !Api.Store.MayApprove(caller, employee))
                {
                    throw Api.Error(403, "Access denied. You cannot change this leave request.");
                }
                if (request.Status == LeaveStatus.Withdrawn.ToString())
                {
                    throw Api.Error(400, "A withdrawn leave request cannot be changed.");
                }
                if (posted.Status == LeaveStatus.Withdrawn.ToString())
                {
                    request.Status = posted.Status;
                    if (isOwner)
                    {
                        NotifyManager(employee, PushNotificationType.EmployeeWithdrawLeave, "Leave withdrawn", employee.Name + " has withdrawn " + Describe(request) + ".", request.Id);
                    }
                    else
                    {
                        Api.Store.Notify(employee, PushNotificationType.ApproverWithdrawLeave, "Leave withdrawn", caller.Name + " has withdrawn your " + Describe(request) + ".", request.Id);
                    }
                    return Api.Text("Leave request withdrawn");
                }
                Fill(request, posted, employee);
                if (isOwner)
                {
                    request.Status = LeaveStatus.Pending.ToString();
                    NotifyManager(employee, PushNotificationType.EmployeeUpdateLeave, "Leave request changed", employee.Name + " has changed " + Describe(request) + ".", request.Id);
                }
                else
                {
                    request.Status = posted.Status == LeaveStatus.Approved.ToString() ? posted.Status : LeaveStatus.Pending.ToString();
                    Api.Store.Notify(employee, PushNotificationType.ApproverUpdateLeave, "Leave request changed", caller.Name + " has changed your " + Describe(request) + ".", request.Id);
                }
                return Api.Text("Leave request updated");
            });

            app.MapPost("/app/v/1/approveleaverequests", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var posted = await Api.Body<List<MyPayLeaveRequest>>(ctx) ?? new List<MyPayLeaveRequest>();
                var changes = new List<(LeaveRequest Request, string Status)>();
                foreach (var item in posted)
                {
                    var request = Find(item.Id);
                    var employee = Api.Store.Employee(request.EmployeeId);
                    if (!Api.Store.MayApprove(caller, employee))
                    {
                        throw Api.Error(403, "Access denied. You cannot approve leave for " + employee.Name + ".");
                    }
                    if (item.Status == LeaveStatus.Approved.ToString() && request.Status != LeaveStatus.Pending.ToString())
                    {
                        throw Api.Error(400, "Only pending leave can be approved.");
                    }
                    if (item.Status == LeaveStatus.Withdrawn.ToString() && request.Status == LeaveStatus.Withdrawn.ToString())
                    {
                        throw Api.Error(400, "The leave request is already withdrawn.");
                    }
                    if (item.Status != LeaveStatus.Approved.ToString() && item.Status != LeaveStatus.Withdrawn.ToString())
                    {
                        throw Api.Error(400, "Leave can only be approved or withdrawn here.");
                    }
                    changes.Add((request, item.Status));
                }
                foreach (var change in changes)
                {
                    change.Request.Status = change.Status;
                    var employee = Api.Store.Employee(change.Request.EmployeeId);
                    var approved = change.Status == LeaveStatus.Approved.ToString();
                    Api.Store.Notify(employee, approved ? PushNotificationType.ApprovedLeave : PushNotificationType.ApproverWithdrawLeave,
                        approved ? "Leave approved" : "Leave withdrawn",
                        caller.Name + (approved ? " has approved your " : " has withdrawn your ") + Describe(change.Request) + ".", change.Request.Id);
                }
                return Api.Text(changes.Count + " leave request(s) updated");
            });

            app.MapGet("/app/v/2/getprojectedleavebalance", (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var employee = Target(caller, Api.QueryInt(ctx, "employeeId"), Api.QueryInt(ctx, "personId"));
                var day = Api.QueryDate(ctx, "effectivedate") ?? DateTime.Today;
                var typeId = Api.QueryInt(ctx, "leavetypeid");
                var excludeId = Api.QueryInt(ctx, "leaverequestid");
                return Api.Json(employee.LeaveBalances.Where(b => typeId == 0 || b.LeaveTypeId == typeId).Select(b => new AccruedLeave
                {
                    LeaveTypeId = b.LeaveTypeId,
                    Balance = Projected(employee, b, day, excludeId),
                    Unit = Api.Store.LeaveType(b.LeaveTypeId).Unit
                }).ToList());
            });

            app.MapGet("/app/v/1/workpattern", (HttpContext ctx) =>
            {
                var employee = Target(Api.Caller(ctx), Api.QueryInt(ctx, "employeeid"), 0);
                var start = Api.QueryDate(ctx, "startdate") ?? throw Api.Error(400, "The start date is required.");
                var end = Api.QueryDate(ctx, "enddate") ?? throw Api.Error(400, "The end date is required.");
                if (end < start || (end - start).TotalDays > 366)
                {
                    throw Api.Error(400, "The date range is not valid.");
                }
                var days = new List<WorkPatternByDay>();
                for (var day = start; day <= end; day = day.AddDays(1))
                {
                    days.Add(new WorkPatternByDay { Date = day, Hours = Api.Store.PatternHours(employee, day) });
                }
                return Api.Json(days);
            });

            app.MapGet("/app/v/1/leavereasons", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return Api.Json(employee.LeaveBalances.Select(b => Api.Store.LeaveType(b.LeaveTypeId)).Where(t => t.Reasons != null)
                    .Select(t => new LeaveReasonsForLeaveType { LeaveTypeId = t.Id, Reasons = t.Reasons }).ToList());
            });

            app.MapGet("/app/v/1/leavetypes", (HttpContext ctx) =>
            {
                var employee = Target(Api.Caller(ctx), Api.QueryInt(ctx, "employeeid"), 0);
                return Api.Json(Summaries(employee, DateTime.Today, true));
            });

            app.MapGet("/app/v/1/annualleave", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var balance = employee.LeaveBalances.FirstOrDefault(b => AnnualLeaveTypeIds.Contains(b.LeaveTypeId))
                    ?? throw Api.Error(404, "No annual leave is set up for you.");
                var summary = Summary(employee, balance, DateTime.Today);
                var hoursPerDay = Api.Store.HoursPerDay(employee);
                var inDays = summary.Unit == "Days";
                return Api.Json(new AnnualLeaveInfo
                {
                    Balance = summary.Balance,
                    EffectiveDate = DateTime.Today,
                    Entitlement = balance.Entitlement,
                    Unit = summary.Unit,
                    BalanceInAlternativeUnit = hoursPerDay == 0 ? 0 : Math.Round(inDays ? summary.Balance * hoursPerDay : summary.Balance / hoursPerDay, 2),
                    AlternativeUnit = inDays ? "Hours" : "Days"
                });
            });

            app.MapGet("/app/v/1/standardhoursperweek", (HttpContext ctx) =>
            {
                var employee = Target(Api.Caller(ctx), 0, Api.QueryInt(ctx, "personid"));
                return Api.Json(new StandardHoursPerWeek { Hours = employee.WorkPattern.Sum() });
            });

            app.MapGet("/app/v/1/countries.json", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return Api.Json(Api.Store.Countries.Select(c => new CountryInfo { Code = c.Code, Name = c.Name, Default = c.Code == employee.Country }).ToList());
            });

            app.MapGet("/app/v/1/countries/{code}/publicholidays", (HttpContext ctx, string code) =>
            {
                Api.Caller(ctx);
                var country = Api.Store.Countries.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase))
                    ?? throw Api.Error(404, "Country not found.");
                var year = (Api.QueryDate(ctx, "relevantdate") ?? DateTime.Today).Year;
                return Api.Json(Api.Store.Holidays(country.Code, year - 1, year + 1).Select(h => new PublicHolidayInfo
                {
                    Name = h.Name,
                    AtDate = h.Date.ToString("yyyy-MM-ddTHH:mm:ss"),
                    Regional = h.Regional,
                    Transferred = h.Transferred
                }).ToList());
            });

            app.MapGet("/app/v/1/availableproxy", (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var person = Target(caller, 0, Api.QueryInt(ctx, "personid"));
                var start = Api.QueryDate(ctx, "startdate") ?? DateTime.Today;
                var end = Api.QueryDate(ctx, "enddate") ?? start;
                var away = Api.Store.LeaveRequests.Where(r => r.Status == LeaveStatus.Approved.ToString() && r.StartDate <= end && r.EndDate >= start)
                    .Select(r => r.EmployeeId).ToList();
                return Api.Json(Api.Store.Employees.Where(e => e != person && !e.Terminated && !away.Contains(e.EmployeeId))
                    .Select(e => new { EmployeeCode = e.Code, e.FirstName, e.LastName, e.PersonId }).ToList());
            });

            app.MapPost("/app/v/1/assignproxy", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var posted = await Api.Body<JObject>(ctx) ?? throw Api.Error(400, "The proxy assignment is missing.");
                if (!Api.Store.DirectReportees(caller).Any())
                {
                    throw Api.Error(403, "Access denied. Only managers can assign a proxy.");
                }
                var proxy = Api.Store.EmployeeByPerson((int?)posted["proxyPersonId"] ?? 0);
                var start = ((DateTime?)posted["startDate"] ?? DateTime.Today).Date;
                var end = ((DateTime?)posted["endDate"] ?? start).Date;
                if (proxy == caller)
                {
                    throw Api.Error(400, "You cannot be your own proxy.");
                }
                if (end < start)
                {
                    throw Api.Error(400, "The end date must not be before the start date.");
                }
                Api.Store.Proxies.RemoveAll(p => p.ManagerEmployeeId == caller.EmployeeId && p.StartDate <= end && p.EndDate >= start);
                Api.Store.Proxies.Add(new ProxyAssignment { ManagerEmployeeId = caller.EmployeeId, ProxyPersonId = proxy.PersonId, StartDate = start, EndDate = end });
                Api.Store.Notify(proxy, PushNotificationType.AssignedAsProxy, "Assigned as proxy",
                    caller.Name + " has assigned you to approve leave from " + start.ToString("d MMM yyyy") + " to " + end.ToString("d MMM yyyy") + ".", caller.PersonId);
                return Api.Text("Proxy assigned");
            });

            app.MapPost("/app/v/1/uploaddocument", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var data = await Api.Body<JObject>(ctx) ?? new JObject();
                var file = ctx.Request.HasFormContentType ? ctx.Request.Form.Files["file"] : null;
                if (file == null)
                {
                    throw Api.Error(400, "The document is missing.");
                }
                var request = Find((int?)data["RequestId"] ?? 0);
                CheckDocumentAccess(caller, request);
                if (file.Length > 10485760)
                {
                    throw Api.Error(400, "The document must not be larger than 10 MB.");
                }
                var content = new MemoryStream();
                await file.CopyToAsync(content);
                var document = new Document
                {
                    Id = Api.Store.NewId(),
                    RequestId = request.Id,
                    FileName = (string)data["FileName"] ?? file.FileName,
                    ContentType = file.ContentType ?? "application/octet-stream",
                    Content = content.ToArray()
                };
                Api.Store.Documents.Add(document);
                request.DocumentId = document.Id;
                return Api.Text(document.Id.ToString());
            });

            app.MapPost("/app/v/1/downloaddocuments", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var ids = await Api.Body<int[]>(ctx) ?? new int[0];
                var document = Api.Store.Documents.FirstOrDefault(d => ids.Contains(d.Id)) ?? throw Api.Error(404, "The document was not found.");
                CheckDocumentAccess(caller, Find(document.RequestId));
                return Results.Bytes(document.Content, document.ContentType, document.FileName);
            });
        }

        /// <summary>
        /// The employee's balances as at the day, one per leave type they hold. Without all, only
        /// the types with a balance or with leave pending are given.
        /// </summary>
        public static List<LeaveTypeSummary> Summaries(Employee employee, DateTime day, bool all)
        {
            return employee.LeaveBalances.Select(b => Summary(employee, b, day))
                .Where(s => all || s.Balance != 0 || s.PendingAmount != 0).ToList();
        }

        /// <summary>
        /// The balance is the opening balance, plus the yearly entitlement on each anniversary of
        /// the opening date up to the day, less approved leave starting by then. The pending amount
        /// is pending leave and approved leave still to come.
        /// </summary>
        public static LeaveTypeSummary Summary(Employee employee, LeaveBalance balance, DateTime day)
        {
            var type = Api.Store.LeaveType(balance.LeaveTypeId);
            var requests = Requests(employee, balance).ToList();
            return new LeaveTypeSummary
            {
                LeaveTypeId = type.Id,
                Name = type.Name,
                Unit = type.Unit,
                Balance = Accrued(balance, day) - requests.Where(r => r.Status == LeaveStatus.Approved.ToString() && r.StartDate <= day).Sum(r => r.Amount),
                PendingAmount = requests.Where(r => r.Status == LeaveStatus.Pending.ToString()
                    || (r.Status == LeaveStatus.Approved.ToString() && r.StartDate > day)).Sum(r => r.Amount)
            };
        }

        /// <summary>
        /// What the balance will hold on the day, before leave starting that day: approved and
        /// pending leave starting earlier is taken off, except the request being edited.
        /// </summary>
        public static decimal Projected(Employee employee, LeaveBalance balance, DateTime day, int excludeRequestId)
        {
            return Accrued(balance, day) - Requests(employee, balance)
                .Where(r => r.Id != excludeRequestId && r.Status != LeaveStatus.Withdrawn.ToString() && r.StartDate < day).Sum(r => r.Amount);
        }

        private static decimal Accrued(LeaveBalance balance, DateTime day)
        {
            var years = 0;
            while (balance.OpeningDate.AddYears(years + 1) <= day)
            {
                years++;
            }
            return balance.Opening + balance.Entitlement * years;
        }

        private static IEnumerable<LeaveRequest> Requests(Employee employee, LeaveBalance balance)
        {
            return Api.Store.LeaveRequests.Where(r => r.EmployeeId == employee.EmployeeId && r.LeaveTypeId == balance.LeaveTypeId && r.StartDate >= balance.OpeningDate);
        }

        private static IResult LeaveRequests(HttpContext ctx)
        {
            var caller = Api.Caller(ctx);
            var target = Api.QueryInt(ctx, "target");
            var start = Api.QueryDate(ctx, "startdate");
            var end = Api.QueryDate(ctx, "enddate");
            var groups = new List<(Employee Employee, bool Proxy)>();
            switch (target)
            {
                case 1:
                    groups.Add((caller, false));
                    break;
                case 3:
                    groups.AddRange(Api.Store.AllReportees(caller).Select(e => (e, false)));
                    break;
                case 4:
                    groups.AddRange(Api.Store.Employees.Where(e => e != caller && e.ManagerId != null && e.ManagerId == caller.ManagerId).Select(e => (e, false)));
                    break;
                case 6:
                    groups.AddRange(Api.Store.Employees.Where(e => e == caller || Api.Store.Manages(caller, e)).Select(e => (e, false)));
                    break;
                default:
                    groups.AddRange(Api.Store.DirectReportees(caller).Select(e => (e, false)));
                    break;
            }
            if (target != 1 && target != 4)
            {
                groups.AddRange(Api.Store.Employees.Where(e => groups.All(g => g.Employee != e) && e != caller
                    && Api.Store.ProxyFor(caller, e, DateTime.Today) != null).Select(e => (e, true)));
            }
            return Api.Json(groups.Select(g => new LeaveRequestData
            {
                EmployeeId = g.Employee.EmployeeId,
                EmployeeCode = g.Employee.Code,
                EmployeeName = g.Employee.Name,
                IsProxyReportee = g.Proxy,
                LeaveRequests = Api.Store.LeaveRequests.Where(r => r.EmployeeId == g.Employee.EmployeeId
                    && (start == null || r.EndDate >= start) && (end == null || r.StartDate <= end))
                    .OrderBy(r => r.StartDate).Select(r => Info(r, g.Employee)).ToList()
            }).Where(g => target == 1 || g.LeaveRequests.Count > 0).ToList());
        }

        private static LeaveRequestInfo Info(LeaveRequest request, Employee employee)
        {
            var balance = employee.LeaveBalances.FirstOrDefault(b => b.LeaveTypeId == request.LeaveTypeId);
            return new LeaveRequestInfo
            {
                Id = request.Id,
                LeaveTypeSummary = balance != null ? Summary(employee, balance, DateTime.Today)
                    : new LeaveTypeSummary { LeaveTypeId = request.LeaveTypeId, Name = Api.Store.LeaveType(request.LeaveTypeId)?.Name, Unit = request.Unit },
                Status = request.Status,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                Unit = request.Unit,
                LeaveDays = request.LeaveDays,
                AmountTaken = request.AmountTaken,
                Comment = request.Comment,
                Reason = request.Reason,
                HasProjectedLeaveBalance = balance != null,
                ProjectedBalance = balance != null ? Projected(employee, balance, request.StartDate, request.Id) : 0,
                HasLeaveDocument = request.DocumentId != 0,
                DocumentId = request.DocumentId
            };
        }

        private static MyPayLeaveRequest Reply(LeaveRequest request, Employee employee)
        {
            return new MyPayLeaveRequest
            {
                Id = request.Id,
                EmployeeId = employee.EmployeeId,
                EmployeeCode = employee.Code,
                EmployeeName = employee.Name,
                LeaveTypeId = request.LeaveTypeId,
                Status = request.Status,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                Unit = request.Unit,
                LeaveDays = request.LeaveDays,
                AmountTaken = request.AmountTaken,
                Comment = request.Comment,
                Reason = request.Reason,
                HasLeaveDocument = request.DocumentId != 0,
                DocumentId = request.DocumentId
            };
        }

        /// <summary>
        /// Takes the posted type, dates, comment and reason (one of the type's reasons). Where no
        /// amount is given it is worked out from the work pattern: the working days in the range
        /// and their hours.
        /// </summary>
        private static void Fill(LeaveRequest request, MyPayLeaveRequest posted, Employee employee)
        {
            var type = Api.Store.LeaveType(posted.LeaveTypeId);
            if (type == null || employee.LeaveBalances.All(b => b.LeaveTypeId != type.Id))
            {
                throw Api.Error(400, "This leave type is not available to " + employee.Name + ".");
            }
            if (!string.IsNullOrEmpty(posted.Reason) && (type.Reasons == null || !type.Reasons.Contains(posted.Reason)))
            {
                throw Api.Error(400, "This reason cannot be given for " + type.Name + ".");
            }
            var start = posted.StartDate.Date;
            var end = posted.EndDate.Date;
            if (end < start)
            {
                throw Api.Error(400, "The end date must not be before the start date.");
            }
            if (Api.Store.LeaveRequests.Any(r => r.EmployeeId == employee.EmployeeId && r.Id != request.Id
                && r.Status != LeaveStatus.Withdrawn.ToString() && r.StartDate <= end && r.EndDate >= start))
            {
                throw Api.Error(400, "There is already a leave request for these dates.");
            }
            decimal days = 0, hours = 0;
            for (var day = start; day <= end; day = day.AddDays(1))
            {
                var dayHours = Api.Store.PatternHours(employee, day);
                if (dayHours > 0)
                {
                    days++;
                    hours += dayHours;
                }
            }
            request.LeaveTypeId = type.Id;
            request.StartDate = start;
            request.EndDate = end;
            request.Unit = type.Unit;
            request.LeaveDays = posted.LeaveDays > 0 ? posted.LeaveDays : days;
            request.AmountTaken = posted.AmountTaken > 0 ? posted.AmountTaken : hours;
            request.Comment = posted.Comment;
            request.Reason = string.IsNullOrEmpty(posted.Reason) ? null : posted.Reason;
            if (request.Amount <= 0)
            {
                throw Api.Error(400, "The leave request does not cover any working days.");
            }
        }

        private static LeaveRequest Find(int id)
        {
            return Api.Store.LeaveRequests.FirstOrDefault(r => r.Id == id) ?? throw Api.Error(404, "The leave request was not found.");
        }

        /// <summary>
        /// The employee the ids name (0 for the caller): the caller or someone they manage.
        /// </summary>
        private static Employee Target(Employee caller, int employeeId, int personId)
        {
            var employee = employeeId != 0 ? Api.Store.Employee(employeeId) : personId != 0 ? Api.Store.EmployeeByPerson(personId) : caller;
            if (employee != caller && !Api.Store.MayApprove(caller, employee))
            {
                throw Api.Error(403, "Access denied.");
            }
            return employee;
        }

        private static void CheckDocumentAccess(Employee caller, LeaveRequest request)
        {
            if (request.EmployeeId != caller.EmployeeId && !Api.Store.MayApprove(caller, Api.Store.Employee(request.EmployeeId)))
            {
                throw Api.Error(403, "Access denied.");
            }
        }

        private static void NotifyManager(Employee employee, PushNotificationType type, string title, string message, int id)
        {
            if (employee.ManagerId != null)
            {
                Api.Store.Notify(Api.Store.Employee(employee.ManagerId.Value), type, title, message, id);
            }
        }

        private static string Describe(LeaveRequest request)
        {
            return Api.Store.LeaveType(request.LeaveTypeId).Name + " from " + request.StartDate.ToString("d MMM yyyy") + " to " + request.EndDate.ToString("d MMM yyyy");
        }
    }
}
