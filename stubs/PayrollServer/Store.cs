// Stand-in for the payroll web API: the data it holds in memory, seeded from data.json, and the
// rules the routes share (who manages whom, work patterns, public holidays, notifications).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyPay.Common.Model.HR;
using MyPay.Common.Model.PushNotification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayrollServer
{
    public class Store
    {
        private int _nextId = 10000;

        public string LatestVersion { get; set; }
        public int SessionMinutes { get; set; } = 60;
        public Company Company { get; set; }
        public List<Country> Countries { get; set; }
        public List<HolidaySeed> PublicHolidays { get; set; }
        public List<PayGroup> PayGroups { get; set; }
        public List<PayComponentSeed> PayComponents { get; set; }
        public CostBox HomeCostBox { get; set; }
        public CostBox JobCostBox { get; set; }
        public List<LeaveType> LeaveTypes { get; set; }
        public List<FormTemplate> FormTemplates { get; set; }
        public List<Employee> Employees { get; set; }
        public List<LeaveRequest> LeaveRequests { get; set; }
        public List<Payslip> Payslips { get; set; }
        public List<PayRun> PayRuns { get; set; }
        public List<TimesheetValue> TimesheetValues { get; set; }
        public List<SmartEntry> SmartTimesheetEntries { get; set; }
        public List<NotificationEntry> Notifications { get; set; }

        public List<Session> Sessions { get; } = new List<Session>();
        public List<WebLogin> WebLogins { get; } = new List<WebLogin>();
        public List<Document> Documents { get; } = new List<Document>();
        public List<ProxyAssignment> Proxies { get; } = new List<ProxyAssignment>();
        public List<PushRegistration> PushRegistrations { get; } = new List<PushRegistration>();
        public List<Email> Outbox { get; } = new List<Email>();
        public List<PushMessage> Pushes { get; } = new List<PushMessage>();

        public static Store Load(string path)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path), Api.Settings);
            store.HomeCostBox.Complete(null, 1);
            store.JobCostBox.Complete(null, 1);
            return store;
        }

        public int NewId()
        {
            return _nextId++;
        }

        public static bool SameUser(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public Employee FindUser(string username)
        {
            return Employees.FirstOrDefault(e => SameUser(e.Username, username));
        }

        public Employee Employee(int employeeId)
        {
            return Employees.FirstOrDefault(e => e.EmployeeId == employeeId) ?? throw Api.Error(404, "Employee not found.");
        }

        public Employee EmployeeByCode(string code)
        {
            return Employees.FirstOrDefault(e => string.Equals(e.Code, code, StringComparison.OrdinalIgnoreCase)) ?? throw Api.Error(404, "Employee not found.");
        }

        public Employee EmployeeByPerson(int personId)
        {
            return Employees.FirstOrDefault(e => e.PersonId == personId) ?? throw Api.Error(404, "Employee not found.");
        }

        public IEnumerable<Employee> DirectReportees(Employee manager)
        {
            return Employees.Where(e => e.ManagerId == manager.EmployeeId);
        }

        public IEnumerable<Employee> AllReportees(Employee manager)
        {
            return Employees.Where(e => Manages(manager, e));
        }

        /// <summary>
        /// True when the employee is below the manager in the reporting line.
        /// </summary>
        public bool Manages(Employee manager, Employee employee)
        {
            var step = employee;
            for (var depth = 0; depth < Employees.Count && step?.ManagerId != null; depth++)
            {
                if (step.ManagerId == manager.EmployeeId)
                {
                    return true;
                }
                step = Employees.FirstOrDefault(e => e.EmployeeId == step.ManagerId);
            }
            return false;
        }

        /// <summary>
        /// The proxy assignment through which the employee's manager's approvals reach this
        /// person on the day, if any.
        /// </summary>
        public ProxyAssignment ProxyFor(Employee proxy, Employee employee, DateTime day)
        {
            return Proxies.FirstOrDefault(p => p.ProxyPersonId == proxy.PersonId && p.ManagerEmployeeId == employee.ManagerId
                && p.StartDate <= day && p.EndDate >= day);
        }

        /// <summary>
        /// The manager, or an active proxy of the manager, may approve; nobody approves their own.
        /// </summary>
        public bool MayApprove(Employee approver, Employee employee)
        {
            return approver.EmployeeId != employee.EmployeeId
                && (Manages(approver, employee) || ProxyFor(approver, employee, DateTime.Today) != null);
        }

        public PayGroup PayGroup(Employee employee)
        {
            return PayGroups.First(g => g.Id == employee.PayGroupId);
        }

        public LeaveType LeaveType(int id)
        {
            return LeaveTypes.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// The public holidays of a country over whole years. A holiday seeded as "MM-dd" comes
        /// every year; one marked Mondayise that falls on a weekend moves to the next free
        /// weekday and is marked transferred.
        /// </summary>
        public List<Holiday> Holidays(string country, int fromYear, int toYear)
        {
            var holidays = new List<Holiday>();
            var moved = new List<Holiday>();
            foreach (var seed in PublicHolidays.Where(h => h.Country == country))
            {
                for (var year = fromYear; year <= toYear; year++)
                {
                    DateTime date;
                    if (seed.Date.Length == 5)
                    {
                        date = new DateTime(year, int.Parse(seed.Date.Substring(0, 2)), int.Parse(seed.Date.Substring(3, 2)));
                    }
                    else
                    {
                        date = Api.ParseDate(seed.Date);
                        if (date.Year != year)
                        {
                            continue;
                        }
                    }
                    var holiday = new Holiday { Date = date, Name = seed.Name, Regional = seed.Regional };
                    var weekend = date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
                    (seed.Mondayise && weekend ? moved : holidays).Add(holiday);
                }
            }
            foreach (var holiday in moved.OrderBy(h => h.Date))
            {
                holiday.Transferred = true;
                do
                {
                    holiday.Date = holiday.Date.AddDays(1);
                }
                while (holiday.Date.DayOfWeek == DayOfWeek.Saturday || holiday.Date.DayOfWeek == DayOfWeek.Sunday
                    || holidays.Any(h => !h.Regional && h.Date == holiday.Date));
                holidays.Add(holiday);
            }
            return holidays.OrderBy(h => h.Date).ToList();
        }

        public bool IsHoliday(Employee employee, DateTime day)
        {
            return Holidays(employee.Country, day.Year, day.Year).Any(h => !h.Regional && h.Date == day.Date);
        }

        /// <summary>
        /// The hours the employee's work pattern holds for the day: none on a public holiday.
        /// </summary>
        public decimal PatternHours(Employee employee, DateTime day)
        {
            var hours = employee.WorkPattern[((int)day.DayOfWeek + 6) % 7];
            return hours > 0 && IsHoliday(employee, day) ? 0 : hours;
        }

        public decimal HoursPerDay(Employee employee)
        {
            var days = employee.WorkPattern.Where(h => h > 0).ToList();
            return days.Count == 0 ? 0 : days.Average();
        }

        /// <summary>
        /// Keeps a notification for the employee and the push message that would carry it to
        /// their registered devices.
        /// </summary>
        public NotificationEntry Notify(Employee to, PushNotificationType type, string title, string message, int entityId, Dictionary<string, object> data = null)
        {
            var notification = new NotificationEntry
            {
                Id = NewId(),
                EmployeeId = to.EmployeeId,
                Type = type,
                Title = title,
                Message = message,
                NotificationDate = DateTime.Now,
                Data = data
            };
            Notifications.Add(notification);
            var push = new Dictionary<string, string>
            {
                { "targetUsername", to.Username },
                { "type", type.ToString() },
                { "message", message },
                { "title", title },
                { "id", entityId.ToString() }
            };
            if (data != null)
            {
                push.Add("data", JsonConvert.SerializeObject(data));
            }
            Pushes.Add(new PushMessage
            {
                Username = to.Username,
                Handles = PushRegistrations.Where(r => r.EmployeeId == to.EmployeeId).Select(r => r.Handle).ToList(),
                Data = push,
                Sent = DateTime.Now
            });
            return notification;
        }

        public void Mail(Employee to, string subject, string body, string attachment = null, string password = null)
        {
            Outbox.Add(new Email { To = to.Email, Subject = subject, Body = body, Attachment = attachment, Password = password, Sent = DateTime.Now });
        }

        public CostBox CostBox(CostBox root, int id)
        {
            return root.All().FirstOrDefault(c => c.Id == id);
        }
    }

    public class Company
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int PersonalDetailsFormTemplateId { get; set; }
        public int PayrollDetailsFormTemplateId { get; set; }
    }

    public class Country
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class HolidaySeed
    {
        public string Country { get; set; }
        public string Name { get; set; }
        public string Date { get; set; }
        public bool Mondayise { get; set; }
        public bool Regional { get; set; }
    }

    public class Holiday
    {
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public bool Regional { get; set; }
        public bool Transferred { get; set; }
    }

    public class PayGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int PayFrequency { get; set; }
        public DateTime AnchorDate { get; set; }
        public int PayDayOffset { get; set; }
        public bool UseNewTimesheet { get; set; }
    }

    public class PayComponentSeed
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsTimesheetBlankable { get; set; }
        public bool IsOrdinaryHours { get; set; }
        public bool Inactive { get; set; }
    }

    /// <summary>
    /// A cost box and those below it, in the order and names the app's raw readers expect:
    /// DisplayName comes straight before a numeric Id.
    /// </summary>
    public class CostBox
    {
        public List<CostBox> Children { get; set; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public int Id { get; set; }
        public int LevelId { get; set; }
        public string LevelName { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public bool Inactive { get; set; }
        public bool IsLeafCostBox { get; set; }

        /// <summary>
        /// Fills in what follows from the tree: the path as DisplayName ("A->B->C"), the level,
        /// the parent and whether the box is a leaf.
        /// </summary>
        public void Complete(CostBox parent, int level)
        {
            Children = Children ?? new List<CostBox>();
            DisplayName = parent == null ? Name : parent.DisplayName + "->" + Name;
            LevelId = level;
            ParentId = parent?.Id ?? 0;
            IsLeafCostBox = Children.Count == 0;
            foreach (var child in Children)
            {
                child.Complete(this, level + 1);
            }
        }

        public IEnumerable<CostBox> All()
        {
            return new[] { this }.Concat(Children.SelectMany(c => c.All()));
        }
    }

    public class LeaveType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public List<string> Reasons { get; set; }
    }

    public class FormTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ControlViewModel> Controls { get; set; }
    }

    public class LeaveBalance
    {
        public int LeaveTypeId { get; set; }
        public decimal Opening { get; set; }
        public DateTime OpeningDate { get; set; }
        public decimal Entitlement { get; set; }
    }

    public class Employee
    {
        public int EmployeeId { get; set; }
        public int PersonId { get; set; }
        public string Code { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Pin { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public string PayGroupId { get; set; }
        public int? ManagerId { get; set; }
        public List<string> Roles { get; set; }
        public bool Requires2FA { get; set; }
        public string AuthenticatorSecret { get; set; }
        public bool IsSalaried { get; set; }
        public decimal[] WorkPattern { get; set; }
        public int HomeCostBoxId { get; set; }
        public DateTime DateOfBirth { get; set; }
        public bool Terminated { get; set; }
        public DateTime TerminationDate { get; set; }
        public bool ViewReporteeDetails { get; set; }
        public List<int> FormTemplateIds { get; set; }
        public List<LeaveBalance> LeaveBalances { get; set; }
        public Dictionary<int, string> FieldValues { get; set; }
        public JArray BankAccounts { get; set; }
        public JArray Givings { get; set; }
        public JObject KiwiSaver { get; set; }
        public JObject Superannuation { get; set; }

        public string TouchIdToken { get; set; }
        public int FailedPinAttempts { get; set; }
        public long LastTotpStep { get; set; }
        public RegisteredDevice Device { get; set; }
        public List<FieldChange> FieldChanges { get; set; } = new List<FieldChange>();

        public string Name
        {
            get { return FirstName + " " + LastName; }
        }

        /// <summary>
        /// The field's value as at the day: the latest change effective by then, else the seeded
        /// value.
        /// </summary>
        public string FieldValue(int datasourceId, DateTime day)
        {
            var change = FieldChanges.Where(c => c.DatasourceId == datasourceId && c.From <= day).OrderBy(c => c.From).LastOrDefault();
            if (change != null)
            {
                return change.Value;
            }
            return FieldValues != null && FieldValues.TryGetValue(datasourceId, out var value) ? value : string.Empty;
        }
    }

    public class FieldChange
    {
        public int DatasourceId { get; set; }
        public DateTime From { get; set; }
        public string Value { get; set; }
    }

    public class RegisteredDevice
    {
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public Guid SecureAuthId { get; set; }
        public DateTime Registered { get; set; }
        public string Token { get; set; }
        public string PreviousToken { get; set; }
    }

    public class LeaveRequest
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public int LeaveTypeId { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Unit { get; set; }
        public decimal LeaveDays { get; set; }
        public decimal AmountTaken { get; set; }
        public string Comment { get; set; }
        public string Reason { get; set; }
        public int DocumentId { get; set; }

        /// <summary>
        /// What the leave takes from its balance, in the leave type's unit.
        /// </summary>
        public decimal Amount
        {
            get { return Unit == "Hours" ? AmountTaken : LeaveDays; }
        }
    }

    public class Payslip
    {
        public int PayPacketId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime DCDate { get; set; }
        public DateTime PEDate { get; set; }
        public List<PayslipSeedLine> Lines { get; set; }
    }

    public class PayslipSeedLine
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public decimal Amount { get; set; }
    }

    public class PayRun
    {
        public string Id { get; set; }
        public string PayGroupId { get; set; }
        public string PayPeriodId { get; set; }
        public DateTime PeriodStartDate { get; set; }
        public DateTime PeriodEndDate { get; set; }
        public string Status { get; set; }
        public bool Locked { get; set; }
        public bool IsManual { get; set; }

        /// <summary>
        /// Time may be entered while the run is Pending or In Progress and not locked.
        /// </summary>
        public bool Open
        {
            get { return (Status == "Pending" || Status == "In Progress") && !Locked; }
        }
    }

    /// <summary>
    /// One daily timesheet value, with the names the app's DailyTimesheetInfo reads and sends.
    /// Id is null for a row of the work pattern that is not stored yet.
    /// </summary>
    public class TimesheetValue
    {
        public string ApprovedBy { get; set; }
        public DateTime ApprovedDate { get; set; }
        public string Comments { get; set; }
        public DateTime Day { get; set; }
        public int EmployeeId { get; set; }
        public string HomeCostBoxId { get; set; }
        public string Id { get; set; }
        public string JobCostBoxId { get; set; }
        public string PayComponentId { get; set; }
        public string Status { get; set; }
        public bool SubmittedValueChanged { get; set; }
        public decimal Value { get; set; }
        public string PayComponentName { get; set; }
        public string CostingName { get; set; }
        public bool InactiveCosting { get; set; }
        public bool IsEditable { get; set; }
        public bool HasTimeEntry { get; set; }
        public string PayRunId { get; set; }
    }

    public class SmartEntry
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public decimal Hours { get; set; }
        public int Status { get; set; }
        public long Version { get; set; }
        public int JobCostBoxId { get; set; }
        public string Note { get; set; }
    }

    public class NotificationEntry
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string Message { get; set; }
        public DateTime NotificationDate { get; set; }
        public bool Read { get; set; }
        public string Title { get; set; }
        public PushNotificationType Type { get; set; }
        public Dictionary<string, object> Data { get; set; }
    }

    public class Session
    {
        public string Token { get; set; }
        public int EmployeeId { get; set; }
        public string MfaToken { get; set; }
        public DateTime LastUsed { get; set; }
    }

    /// <summary>
    /// A sign-in on the web waiting for approval from the employee's phone.
    /// </summary>
    public class WebLogin
    {
        public string OTP { get; set; }
        public string Username { get; set; }
        public string Browser { get; set; }
        public string Status { get; set; }
        public DateTime Requested { get; set; }
        public DateTime? Approved { get; set; }
    }

    public class Document
    {
        public int Id { get; set; }
        public int RequestId { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }

    public class ProxyAssignment
    {
        public int ManagerEmployeeId { get; set; }
        public int ProxyPersonId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class PushRegistration
    {
        public int InstallationId { get; set; }
        public int EmployeeId { get; set; }
        public string ApplicationType { get; set; }
        public string DeviceName { get; set; }
        public string Handle { get; set; }
        public string Platform { get; set; }
    }

    public class Email
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Attachment { get; set; }
        public string Password { get; set; }
        public DateTime Sent { get; set; }
    }

    public class PushMessage
    {
        public string Username { get; set; }
        public List<string> Handles { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public DateTime Sent { get; set; }
    }
}
