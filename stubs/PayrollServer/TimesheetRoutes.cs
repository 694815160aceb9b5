// Stand-in for the payroll web API: pay runs and daily timesheets (save, delete, submit, approve,
// the manager's summary, reminders, cost boxes) and the smart timesheet's time entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MyPay.Common.Model;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.PushNotification;
using MyPay.Common.Model.SmartTimesheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayrollServer
{
    public static class TimesheetRoutes
    {
        // The summary status of a reportee's row: Draft and DailyApproved are the values the app
        // tests for (2 and 3); the others are this server's.
        private const int NothingEntered = 0, Submitted = 1, Draft = 2, DailyApproved = 3, HasNote = 4;

        public static void Map(WebApplication app)
        {
            app.MapGet("/app/v/1/user", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                if (!Store.SameUser(employee.Username, Api.Query(ctx, "username")))
                {
                    throw Api.Error(403, "Access denied.");
                }
                return Api.Json(new
                {
                    CompanyCode = Api.Store.Company.Code,
                    CompanyId = Api.Store.Company.Id,
                    EmployeeCode = employee.Code,
                    employee.EmployeeId,
                    IsManager = Api.Store.DirectReportees(employee).Any(),
                    employee.PersonId,
                    employee.Roles,
                    employee.Username
                });
            });

            app.MapGet("/app/v/1/onlinepayruns/employee", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return PayRuns(ctx, new[] { employee.PayGroupId });
            });

            app.MapGet("/app/v/1/onlinepayruns/manager", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return PayRuns(ctx, Api.Store.AllReportees(employee).Select(e => e.PayGroupId).Distinct().ToArray());
            });

            app.MapGet("/app/v/1/dailytimesheet", (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var run = Run(Api.Query(ctx, "payrunid"));
                var employee = Api.Store.EmployeeByCode(Api.Query(ctx, "employeecode"));
                CheckAccess(caller, employee, run);
                var values = Effective(run, employee).Select(v => Describe(v, run)).ToList();
                return Api.Json(new
                {
                    EmployeeDailyTimesheetValues = values,
                    EmployeeTimesheetValueIdsToDelete = (object)null,
                    IsEditable = run.Open,
                    Leave = LeaveDays(run, employee).Select(l => new
                    {
                        Day = l.Day,
                        LeaveHours = l.Hours,
                        LeaveDays = l.Days,
                        LeaveTypeName = l.Type,
                        EmployeeId = employee.EmployeeId.ToString()
                    }).ToList(),
                    employee.IsSalaried,
                    InactivePayComponents = values.Where(v => Component(v.PayComponentId)?.Inactive == true).Select(v => v.PayComponentName).Distinct().ToList(),
                    InactiveCostings = values.Where(v => v.InactiveCosting).Select(v => v.CostingName).Distinct().ToList()
                });
            });

            app.MapGet("/app/v/1/timesheetconfig", (HttpContext ctx) =>
            {
                Api.Caller(ctx);
                var run = Run(Api.Query(ctx, "payrunid"));
                var days = new List<object>();
                for (var day = run.PeriodStartDate; day <= run.PeriodEndDate; day = day.AddDays(1))
                {
                    days.Add(new { Day = day });
                }
                return Api.Json(new
                {
                    Days = days,
                    HomeCostBox = Api.Store.HomeCostBox,
                    JobCostBox = Api.Store.JobCostBox,
                    PayComponents = Api.Store.PayComponents.Where(c => !c.Inactive)
                        .Select(c => new { c.Id, c.Name, c.IsTimesheetBlankable, c.Inactive }).ToList()
                });
            });

            // The same route saves (a DailyTimesheet) or deletes (an id list), told apart by the body.
            app.MapPost("/app/v/1/payrun/{id}/dailytimesheet", async (HttpContext ctx, string id) =>
            {
                var caller = Api.Caller(ctx);
                var run = Run(id);
                var body = await Api.Body<JObject>(ctx) ?? throw Api.Error(400, "The timesheet is missing.");
                if (body["EmployeeTimesheetValueIdsToDelete"] is JArray ids)
                {
                    return Api.Text(Delete(caller, run, ids.Select(i => (string)i).ToList()));
                }
                Save(caller, run, Values(body));
                return Api.Text("Timesheet saved");
            });

            app.MapPost("/app/v/1/payrun/{id}/submitDailytimesheet", async (HttpContext ctx, string id) =>
            {
                var caller = Api.Caller(ctx);
                var run = Run(id);
                var body = await Api.Body<JObject>(ctx) ?? throw Api.Error(400, "The timesheet is missing.");
                var employees = Employees(body).ToList();
                foreach (var employee in employees)
                {
                    CheckAccess(caller, employee, run);
                }
                Save(caller, run, Values(body["DailyTimesheet"] as JObject));
                foreach (var employee in employees)
                {
                    var rows = Stored(run, employee).ToList();
                    if (rows.Count == 0)
                    {
                        throw Api.Error(400, "There is nothing to submit for " + employee.Name + ".");
                    }
                    var resubmit = rows.Any(r => r.Status == "2");
                    rows.Where(r => r.Status == "1").ToList().ForEach(r => r.Status = "2");
                    rows.ForEach(r => r.SubmittedValueChanged = false);
                    if (employee.ManagerId != null)
                    {
                        Api.Store.Notify(Api.Store.Employee(employee.ManagerId.Value),
                            resubmit ? PushNotificationType.EmployeeReSubmitTimesheet : PushNotificationType.EmployeeSubmitTimesheet,
                            resubmit ? "Timesheet resubmitted" : "Timesheet submitted",
                            employee.Name + (resubmit ? " has resubmitted" : " has submitted") + " a timesheet for the period ending " + run.PeriodEndDate.ToString("d MMM yyyy") + ".", int.Parse(run.Id));
                    }
                }
                return Api.Text("Timesheet submitted");
            });

            app.MapPost("/app/v/1/payrun/{id}/approvedailytimesheet", async (HttpContext ctx, string id) =>
            {
                var caller = Api.Caller(ctx);
                var run = Run(id);
                var body = await Api.Body<JObject>(ctx) ?? throw Api.Error(400, "The approval is missing.");
                var employees = Employees(body).ToList();
                foreach (var employee in employees)
                {
                    if (!Api.Store.Manages(caller, employee))
                    {
                        throw Api.Error(403, "Access denied. You cannot approve the timesheet of " + employee.Name + ".");
                    }
                }
                Save(caller, run, Values(body["DailyTimesheet"] as JObject));
                foreach (var employee in employees)
                {
                    var rows = Stored(run, employee).Where(r => r.Status != "3").ToList();
                    foreach (var row in rows)
                    {
                        row.Status = "3";
                        row.ApprovedBy = caller.Name;
                        row.ApprovedDate = DateTime.Now;
                        row.SubmittedValueChanged = false;
                    }
                    if (rows.Count > 0)
                    {
                        Api.Store.Notify(employee, PushNotificationType.ManagerEditedOrApprovedTimesheet, "Timesheet approved",
                            caller.Name + " has approved your timesheet for the period ending " + run.PeriodEndDate.ToString("d MMM yyyy") + ".", int.Parse(run.Id));
                    }
                }
                return Api.Text("Timesheet approved");
            });

            app.MapGet("/app/v/1/reporteetimesheetsummary", (HttpContext ctx) => Summary(ctx));

            app.MapPost("/app/v/1/notifyemployees", async (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                var run = Run((await Api.Body<int>(ctx)).ToString());
                var late = Api.Store.AllReportees(caller).Where(e => e.PayGroupId == run.PayGroupId && new[] { Draft, NothingEntered }.Contains(RowStatus(run, e))).ToList();
                foreach (var employee in late)
                {
                    var message = "Please enter and submit your timesheet for the period ending " + run.PeriodEndDate.ToString("d MMM yyyy") + ".";
                    Api.Store.Notify(employee, PushNotificationType.EmployeeEnterTimesheetReminder, "Timesheet reminder", message, int.Parse(run.Id));
                    Api.Store.Mail(employee, "Timesheet reminder", message);
                }
                return Api.Text(late.Count + " employee(s) notified");
            });

            app.MapGet("/app/v/1/employee/{employeeId}/homecostbox", (HttpContext ctx, int employeeId) =>
            {
                var caller = Api.Caller(ctx);
                var employee = Api.Store.Employee(employeeId);
                if (employee != caller && !Api.Store.Manages(caller, employee))
                {
                    throw Api.Error(403, "Access denied.");
                }
                var box = Api.Store.CostBox(Api.Store.HomeCostBox, employee.HomeCostBoxId);
                return Api.Json(new { box.DisplayName, box.Id });
            });

            app.MapGet("/app/v/1/jobcostboxes", (HttpContext ctx) =>
            {
                Api.Caller(ctx);
                return Api.Json(Api.Store.JobCostBox.All().Where(b => !b.Inactive).GroupBy(b => b.LevelId).Select(g => new JobCostBoxLevel
                {
                    Level = g.Key,
                    Name = g.First().LevelName,
                    JobCostBoxes = g.Select(b => new JobCostBox { Code = b.Code, CostBoxLevel = b.LevelId, Id = b.Id, Name = b.Name, ParentId = b.ParentId == 0 ? (int?)null : b.ParentId }).ToList()
                }).ToList());
            });

            app.MapGet("/app/v/1/smarttimesheetsummaryinfos", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var (start, end, frequency) = Period(ctx);
                var entries = Api.Store.SmartTimesheetEntries.Where(e => e.EmployeeId == employee.EmployeeId && e.Date >= start && e.Date <= end
                    && (frequency == TimesheetSummaryInfo.DisplayFrequencyType.Weekly || frequency == TimesheetSummaryInfo.DisplayFrequencyType.Daily
                        || e.Status != (int)BaseSmartTimesheetEntry.EntryStatus.Approved)).OrderBy(e => e.Date).ThenBy(e => e.StartTime).ToList();
                if (TimesheetSummaryInfo.IsWeeklyDisplayFrequency(frequency))
                {
                    return Api.Json(new WeeklyTimesheetSummaryInfo
                    {
                        StartDate = start,
                        EndDate = end,
                        TotalHours = entries.Sum(e => e.Hours),
                        DailyHours = Enumerable.Range(0, 7).Select(d => entries.Where(e => e.Date == start.AddDays(d)).Sum(e => e.Hours)).ToList()
                    });
                }
                return Api.Json(new DailyTimesheetSummaryInfo
                {
                    StartDate = start,
                    EndDate = end,
                    TotalHours = entries.Sum(e => e.Hours),
                    DailyTimeSheetInfos = entries.Select(e => new DailyTimeSheetInfo
                    {
                        Id = e.Id,
                        JobCostBoxDisplayName = Api.Store.CostBox(Api.Store.JobCostBox, e.JobCostBoxId)?.DisplayName.Split("->"),
                        Date = e.Date,
                        StartTime = e.StartTime,
                        EndTime = e.EndTime,
                        Hours = e.Hours,
                        Status = (BaseSmartTimesheetEntry.EntryStatus)e.Status,
                        Version = VersionBytes(e.Version)
                    }).ToList()
                });
            });

            app.MapPost("/app/v/1/smarttimesheetentrysubmissions", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var (start, end, _) = Period(ctx);
                var open = Api.Store.SmartTimesheetEntries.Where(e => e.EmployeeId == employee.EmployeeId && e.Date >= start && e.Date <= end
                    && e.Status == (int)BaseSmartTimesheetEntry.EntryStatus.Open).ToList();
                foreach (var entry in open)
                {
                    entry.Status = (int)BaseSmartTimesheetEntry.EntryStatus.Submitted;
                    entry.Version++;
                }
                return Api.Text(open.Count + " time entries submitted");
            });

            app.MapGet("/app/v/1/smarttimesheetentries/{id}", (HttpContext ctx, int id) =>
            {
                var entry = Entry(Api.Caller(ctx), id);
                return Api.Json(new SmartTimesheetEntryModel
                {
                    Id = entry.Id,
                    Date = entry.Date,
                    StartTime = entry.StartTime,
                    EndTime = entry.EndTime,
                    Hours = entry.Hours,
                    Status = (BaseSmartTimesheetEntry.EntryStatus)entry.Status,
                    Version = VersionBytes(entry.Version),
                    JobCostBoxId = entry.JobCostBoxId,
                    Note = entry.Note
                });
            });

            app.MapPost("/app/v/1/smarttimesheetentries", async (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var posted = await Api.Body<SmartTimesheetEntryModel>(ctx) ?? throw Api.Error(400, "The time entry is missing.");
                var entry = new SmartEntry { Id = Api.Store.NewId(), EmployeeId = employee.EmployeeId, Status = (int)BaseSmartTimesheetEntry.EntryStatus.Open, Version = 1 };
                Fill(entry, posted);
                Api.Store.SmartTimesheetEntries.Add(entry);
                return Api.Text(entry.Id.ToString());
            });

            app.MapPost("/app/v/1/putsmarttimesheetentries", async (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var posted = await Api.Body<SmartTimesheetEntryModel>(ctx) ?? throw Api.Error(400, "The time entry is missing.");
                var entry = Changeable(employee, posted.Id, posted.Version);
                Fill(entry, posted);
                entry.Version++;
                return Api.Text("Time entry updated");
            });

            app.MapPost("/app/v/1/deletesmarttimesheetentries", async (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var posted = await Api.Body<DeleteModel>(ctx) ?? throw Api.Error(400, "The time entry is missing.");
                Api.Store.SmartTimesheetEntries.Remove(Changeable(employee, posted.Id, posted.Version));
                return Api.Text("Time entry deleted");
            });
        }

        private static IResult PayRuns(HttpContext ctx, string[] payGroupIds)
        {
            var showAll = Api.Query(ctx, "showall") == "true";
            var runs = Api.Store.PayRuns.Where(r => payGroupIds.Contains(r.PayGroupId) && (showAll || r.Status != "Closed")).ToList();
            if (runs.Count == 0)
            {
                throw Api.Error(404, "Not Found");
            }
            return Api.Json(runs.Select(r =>
            {
                var group = Api.Store.PayGroups.First(g => g.Id == r.PayGroupId);
                return new
                {
                    Checked = false,
                    r.PeriodStartDate,
                    r.PayGroupId,
                    r.Id,
                    r.IsManual,
                    r.Locked,
                    PayGroup = group.Name,
                    r.PayPeriodId,
                    r.PeriodEndDate,
                    r.Status,
                    group.UseNewTimesheet,
                    Company = Api.Store.Company.Name
                };
            }).ToList());
        }

        private static PayRun Run(string id)
        {
            return Api.Store.PayRuns.FirstOrDefault(r => r.Id == id) ?? throw Api.Error(404, "Not Found");
        }

        private static PayComponentSeed Component(string id)
        {
            return Api.Store.PayComponents.FirstOrDefault(c => c.Id == id);
        }

        private static void CheckAccess(Employee caller, Employee employee, PayRun run)
        {
            if (employee != caller && !Api.Store.Manages(caller, employee))
            {
                throw Api.Error(403, "Access denied. You cannot see the timesheet of " + employee.Name + ".");
            }
            if (employee.PayGroupId != run.PayGroupId)
            {
                throw Api.Error(400, employee.Name + " is not paid in this pay run.");
            }
        }

        private static IEnumerable<TimesheetValue> Stored(PayRun run, Employee employee)
        {
            return Api.Store.TimesheetValues.Where(v => v.PayRunId == run.Id && v.EmployeeId == employee.EmployeeId);
        }

        /// <summary>
        /// The stored values, or for a salaried employee with none the rows of the work pattern
        /// (no Id, status saved): ordinary hours on each working day not on leave.
        /// </summary>
        private static List<TimesheetValue> Effective(PayRun run, Employee employee)
        {
            var stored = Stored(run, employee).OrderBy(v => v.Day).ToList();
            if (stored.Count > 0 || !employee.IsSalaried)
            {
                return stored;
            }
            var ordinary = Api.Store.PayComponents.First(c => c.IsOrdinaryHours && !c.Inactive);
            var leave = LeaveDays(run, employee).Select(l => l.Day).ToList();
            var pattern = new List<TimesheetValue>();
            for (var day = run.PeriodStartDate; day <= run.PeriodEndDate; day = day.AddDays(1))
            {
                var hours = Api.Store.PatternHours(employee, day);
                if (hours > 0 && !leave.Contains(day))
                {
                    pattern.Add(new TimesheetValue
                    {
                        Day = day,
                        EmployeeId = employee.EmployeeId,
                        PayComponentId = ordinary.Id,
                        Status = "1",
                        Value = hours,
                        PayRunId = run.Id
                    });
                }
            }
            return pattern;
        }

        private static TimesheetValue Describe(TimesheetValue value, PayRun run)
        {
            var box = int.TryParse(BoxId(value), out var boxId) ? Api.Store.CostBox(Api.Store.HomeCostBox, boxId) : null;
            value.PayComponentName = Component(value.PayComponentId)?.Name;
            value.CostingName = box?.DisplayName;
            value.InactiveCosting = box?.Inactive ?? true;
            value.IsEditable = run.Open && value.Status != "3";
            value.HasTimeEntry = Api.Store.SmartTimesheetEntries.Any(e => e.EmployeeId == value.EmployeeId && e.Date == value.Day);
            return value;
        }

        /// <summary>
        /// The working days in the pay run that the employee's approved leave covers.
        /// </summary>
        private static List<(DateTime Day, decimal Hours, decimal Days, string Type)> LeaveDays(PayRun run, Employee employee)
        {
            var days = new List<(DateTime, decimal, decimal, string)>();
            var perDay = Api.Store.HoursPerDay(employee);
            foreach (var request in Api.Store.LeaveRequests.Where(r => r.EmployeeId == employee.EmployeeId && r.Status == LeaveStatus.Approved.ToString()
                && r.StartDate <= run.PeriodEndDate && r.EndDate >= run.PeriodStartDate))
            {
                var working = Enumerable.Range(0, (request.EndDate - request.StartDate).Days + 1).Select(d => request.StartDate.AddDays(d))
                    .Where(d => Api.Store.PatternHours(employee, d) > 0).ToList();
                foreach (var day in working.Where(d => d >= run.PeriodStartDate && d <= run.PeriodEndDate))
                {
                    var hours = request.Unit == "Hours" ? Math.Round(request.AmountTaken / working.Count, 2) : Api.Store.PatternHours(employee, day);
                    days.Add((day, hours, perDay == 0 ? 0 : Math.Round(hours / perDay, 2), Api.Store.LeaveType(request.LeaveTypeId).Name));
                }
            }
            return days;
        }

        private static List<TimesheetValue> Values(JObject timesheet)
        {
            var values = timesheet?["EmployeeDailyTimesheetValues"];
            return values is JArray ? values.ToObject<List<TimesheetValue>>(JsonSerializer.Create(Api.Settings)) : new List<TimesheetValue>();
        }

        private static IEnumerable<Employee> Employees(JObject body)
        {
            return (body["EmployeeCodes"] as JArray ?? new JArray()).Select(c => Api.Store.EmployeeByCode((string)c));
        }

        private static string Key(TimesheetValue value)
        {
            return value.PayComponentId + "|" + value.Day.ToString("yyyyMMdd") + "|" + BoxId(value) + "|" + value.EmployeeId;
        }

        /// <summary>
        /// The costing of a row: its own, or the employee's home costing for a row without one,
        /// as the app sends and shows a row on the home costing.
        /// </summary>
        private static string BoxId(TimesheetValue value)
        {
            return value.HomeCostBoxId ?? Api.Store.Employee(value.EmployeeId).HomeCostBoxId.ToString();
        }

        /// <summary>
        /// Stores the posted rows: new ones (no Id) as saved, the others over the stored row. It
        /// checks who may change them, the day, amount, pay type and costing, and that no two
        /// rows share pay type, day, costing and employee. A changed submitted row is marked, and
        /// a new or changed row replaces the time entries of its day.
        /// </summary>
        private static void Save(Employee caller, PayRun run, List<TimesheetValue> values)
        {
            if (values.Count == 0)
            {
                return;
            }
            if (!run.Open)
            {
                throw Api.Error(403, "Access denied. The pay run is closed or locked.");
            }
            var changes = new List<(TimesheetValue Posted, TimesheetValue Stored)>();
            foreach (var value in values)
            {
                var employee = value.EmployeeId == 0 ? caller : Api.Store.Employee(value.EmployeeId);
                if (employee != caller && !Api.Store.Manages(caller, employee))
                {
                    throw Api.Error(403, "Access denied. You cannot change the timesheet of " + employee.Name + ".");
                }
                value.EmployeeId = employee.EmployeeId;
                var stored = value.Id == null ? null : Stored(run, employee).FirstOrDefault(v => v.Id == value.Id)
                    ?? throw Api.Error(404, "The timesheet entry was not found.");
                if (stored != null && Same(stored, value))
                {
                    continue;
                }
                if (stored?.Status == "3")
                {
                    throw Api.Error(403, "Access denied. The timesheet entry is approved.");
                }
                if (employee.PayGroupId != run.PayGroupId)
                {
                    throw Api.Error(400, employee.Name + " is not paid in this pay run.");
                }
                if (value.Day < run.PeriodStartDate || value.Day > run.PeriodEndDate)
                {
                    throw Api.Error(400, "The day " + value.Day.ToString("d MMM yyyy") + " is outside the pay run.");
                }
                if (value.Value <= 0 || value.Value > 24)
                {
                    throw Api.Error(400, "Please enter a valid timesheet amount.");
                }
                var component = Component(value.PayComponentId);
                if (component == null || (component.Inactive && stored?.PayComponentId != value.PayComponentId))
                {
                    throw Api.Error(400, "The pay type is not available.");
                }
                var box = int.TryParse(BoxId(value), out var boxId) ? Api.Store.CostBox(Api.Store.HomeCostBox, boxId) : null;
                if (box == null || !box.IsLeafCostBox || (box.Inactive && stored?.HomeCostBoxId != value.HomeCostBoxId))
                {
                    throw Api.Error(400, "The costing is not available.");
                }
                if (value.Comments?.Length > 255)
                {
                    throw Api.Error(400, "Please enter a comment with less than 255 characters.");
                }
                changes.Add((value, stored));
            }
            var postedIds = values.Where(v => v.Id != null).Select(v => v.Id).ToList();
            var keys = new HashSet<string>(Api.Store.TimesheetValues.Where(v => v.PayRunId == run.Id && values.Any(p => p.EmployeeId == v.EmployeeId)
                && !postedIds.Contains(v.Id)).Select(Key));
            foreach (var value in values)
            {
                if (!keys.Add(Key(value)))
                {
                    throw Api.Error(409, "A timesheet entry already exists for the same PGCP/day/costing/employee.");
                }
            }
            foreach (var (posted, stored) in changes)
            {
                var row = stored ?? new TimesheetValue { Id = Api.Store.NewId().ToString(), PayRunId = run.Id, EmployeeId = posted.EmployeeId, Status = "1" };
                if (stored == null)
                {
                    Api.Store.TimesheetValues.Add(row);
                }
                else if (stored.Status == "2")
                {
                    row.SubmittedValueChanged = true;
                }
                if (stored != null || posted.Status == "0")
                {
                    Api.Store.SmartTimesheetEntries.RemoveAll(e => e.EmployeeId == posted.EmployeeId && (e.Date == posted.Day || e.Date == row.Day));
                }
                row.Day = posted.Day;
                row.PayComponentId = posted.PayComponentId;
                row.HomeCostBoxId = posted.HomeCostBoxId;
                row.JobCostBoxId = posted.JobCostBoxId;
                row.Value = posted.Value;
                row.Comments = posted.Comments;
            }
        }

        private static bool Same(TimesheetValue stored, TimesheetValue posted)
        {
            return stored.Day == posted.Day && stored.PayComponentId == posted.PayComponentId && stored.HomeCostBoxId == posted.HomeCostBoxId
                && stored.Value == posted.Value && (stored.Comments ?? string.Empty) == (posted.Comments ?? string.Empty);
        }

        /// <summary>
        /// Removes the rows of the run the caller may change and that are not approved, with the
        /// time entries of their days, as Save replaces them. "400" says nothing was removed.
        /// </summary>
        private static string Delete(Employee caller, PayRun run, List<string> ids)
        {
            var rows = Api.Store.TimesheetValues.Where(v => v.PayRunId == run.Id && ids.Contains(v.Id) && v.Status != "3").ToList();
            if (rows.Count == 0)
            {
                return "400";
            }
            if (!run.Open)
            {
                throw Api.Error(403, "Access denied. The pay run is closed or locked.");
            }
            foreach (var row in rows)
            {
                var employee = Api.Store.Employee(row.EmployeeId);
                if (employee != caller && !Api.Store.Manages(caller, employee))
                {
                    throw Api.Error(403, "Access denied. You cannot change the timesheet of " + employee.Name + ".");
                }
            }
            Api.Store.TimesheetValues.RemoveAll(rows.Contains);
            Api.Store.SmartTimesheetEntries.RemoveAll(e => rows.Any(r => r.EmployeeId == e.EmployeeId && r.Day == e.Date));
            return rows.Count + " timesheet entries removed";
        }

        /// <summary>
        /// 0 when nothing is entered, 2 (Draft) while any row is not submitted, 3 (DailyApproved)
        /// when all are approved, 4 (HasNote) when submitted rows carry comments, else 1
        /// (Submitted).
        /// </summary>
        private static int RowStatus(PayRun run, Employee employee)
        {
            var rows = Effective(run, employee);
            if (rows.Count == 0)
            {
                return NothingEntered;
            }
            if (rows.Any(r => r.Id == null || r.Status == "1"))
            {
                return Draft;
            }
            if (rows.All(r => r.Status == "3"))
            {
                return DailyApproved;
            }
            return rows.Any(r => !string.IsNullOrEmpty(r.Comments)) ? HasNote : Submitted;
        }

        private static IResult Summary(HttpContext ctx)
        {
            var caller = Api.Caller(ctx);
            var run = Run(Api.Query(ctx, "payrunid"));
            var companyCode = Api.Query(ctx, "companycode");
            if (!string.IsNullOrEmpty(companyCode) && !string.Equals(companyCode, Api.Store.Company.Code, StringComparison.OrdinalIgnoreCase))
            {
                throw Api.Error(404, "Not Found");
            }
            var reportees = Api.Store.AllReportees(caller).Where(e => e.PayGroupId == run.PayGroupId).OrderBy(e => e.Name).ToList();
            if (reportees.Count == 0)
            {
                throw Api.Error(404, "Not Found");
            }
            var headers = Api.Store.PayComponents.ToDictionary(c => c.Id, c => Header(c.Name, "PGCP", c.Inactive, c.IsOrdinaryHours, c.IsTimesheetBlankable));
            var leaveHeaders = Api.Store.LeaveTypes.Select(t => t.Name).Distinct().ToDictionary(n => n, n => Header(n, "Leave", false, false, false));
            return Api.Json(new
            {
                Headers = headers.Values.Concat(leaveHeaders.Values).ToList(),
                Rows = reportees.Select(employee =>
                {
                    var rows = Effective(run, employee).Select(v => Describe(v, run)).ToList();
                    var box = Api.Store.CostBox(Api.Store.HomeCostBox, employee.HomeCostBoxId);
                    var manager = employee.ManagerId == null ? null : Api.Store.Employee(employee.ManagerId.Value);
                    return new
                    {
                        Comments = string.Join("; ", rows.Select(r => r.Comments).Where(c => !string.IsNullOrEmpty(c))),
                        CompanyCode = Api.Store.Company.Code,
                        CostBox = box.DisplayName.Replace("->", ">>"),
                        InactiveCostBox = box.Inactive,
                        EmployeeCode = employee.Code,
                        employee.EmployeeId,
                        LeaveInfo = new
                        {
                            LeaveCells = LeaveDays(run, employee).Select(l => new { Data = l.Hours.ToString("0.##") + " Hours", Date = l.Day.ToString("yyyy-MM-dd"), Header = leaveHeaders[l.Type] }).ToList()
                        },
                        employee.Name,
                        PaySetup = employee.IsSalaried ? "Salaried" : "Hourly",
                        PgcpInfo = new
                        {
                            PGCPCells = rows.GroupBy(r => (r.PayComponentId, r.Day)).OrderBy(g => g.Key.Day)
                                .Select(g => new { Data = g.Sum(r => r.Value).ToString("0.##") + " Hours", Date = g.Key.Day.ToString("yyyy-MM-dd"), Header = headers[g.Key.PayComponentId] }).ToList()
                        },
                        Status = RowStatus(run, employee),
                        StandardHours = (float)employee.WorkPattern.Sum(),
                        DeniedTimesheetAccess = false,
                        UnsubmittedTimesheetValues = rows.Where(r => r.Id == null || r.Status == "1").ToList(),
                        ManagerName = manager?.Name,
                        ProxyName = (string)null
                    };
                }).ToList()
            });
        }

        private static object Header(string name, string type, bool inactive, bool ordinary, bool blankable)
        {
            return new
            {
                ExcludeAsDaysPaidForEssDailyTimesheet = false,
                InactiveOrDeleted = inactive,
                IsHidden = false,
                IsOnlineDefault = ordinary,
                IsOrdinaryHours = ordinary,
                IsTimesheetBlankable = blankable,
                Name = name,
                Type = type,
                ZeroOnBlank = false
            };
        }

        /// <summary>
        /// The week (weekly frequencies) or the day starting on startdate.
        /// </summary>
        private static (DateTime Start, DateTime End, TimesheetSummaryInfo.DisplayFrequencyType Frequency) Period(HttpContext ctx)
        {
            var start = Api.QueryDate(ctx, "startdate") ?? throw Api.Error(400, "The start date is required.");
            var number = Api.QueryInt(ctx, "frequency");
            if (!Enum.IsDefined(typeof(TimesheetSummaryInfo.DisplayFrequencyType), number))
            {
                throw Api.Error(400, "The frequency is not valid.");
            }
            var frequency = (TimesheetSummaryInfo.DisplayFrequencyType)number;
            return (start, TimesheetSummaryInfo.IsWeeklyDisplayFrequency(frequency) ? start.AddDays(6) : start, frequency);
        }

        private static SmartEntry Entry(Employee employee, int id)
        {
            return Api.Store.SmartTimesheetEntries.FirstOrDefault(e => e.Id == id && e.EmployeeId == employee.EmployeeId)
                ?? throw Api.Error(404, "The time entry was not found.");
        }

        private static SmartEntry Changeable(Employee employee, int id, byte[] version)
        {
            var entry = Entry(employee, id);
            if (version == null || !version.SequenceEqual(VersionBytes(entry.Version)))
            {
                throw Api.Error(409, "The time entry was changed elsewhere. Please reload it.");
            }
            if (entry.Status != (int)BaseSmartTimesheetEntry.EntryStatus.Open)
            {
                throw Api.Error(400, "Only open time entries can be changed.");
            }
            return entry;
        }

        private static void Fill(SmartEntry entry, SmartTimesheetEntryModel posted)
        {
            var box = Api.Store.CostBox(Api.Store.JobCostBox, posted.JobCostBoxId);
            if (box == null || !box.IsLeafCostBox || box.Inactive)
            {
                throw Api.Error(400, "The job is not available.");
            }
            if (posted.EndTime < posted.StartTime)
            {
                throw Api.Error(400, "The end time must not be before the start time.");
            }
            var hours = posted.Hours > 0 ? posted.Hours : (decimal)(posted.EndTime - posted.StartTime).TotalHours;
            if (hours <= 0 || hours > 24)
            {
                throw Api.Error(400, "Please enter the hours worked.");
            }
            entry.Date = posted.Date.Date;
            entry.StartTime = posted.StartTime;
            entry.EndTime = posted.EndTime;
            entry.Hours = Math.Round(hours, 2);
            entry.JobCostBoxId = box.Id;
            entry.Note = posted.Note;
        }

        private static byte[] VersionBytes(long version)
        {
            var bytes = BitConverter.GetBytes(version);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }
}
