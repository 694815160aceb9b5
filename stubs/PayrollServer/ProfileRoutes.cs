// Stand-in for the payroll web API: profile and payroll forms filled with a person's values and
// saving them, the reportee list, push device registrations and notifications.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MyPay.Common.Model;
using MyPay.Common.Model.HR;
using MyPay.Common.Model.PersonalDetails;
using Newtonsoft.Json;

namespace PayrollServer
{
    public static class ProfileRoutes
    {
        private const string NotPermitted = "The current operation is not permitted";

        public static void Map(WebApplication app)
        {
            app.MapGet("/app/v/1/relevantdate/{date}/profile.json", (HttpContext ctx, string date) =>
            {
                var employee = Api.Caller(ctx);
                var day = Api.ParseDate(date);
                var template = Template(Api.Store.Company.PersonalDetailsFormTemplateId);
                return Api.Json(template.Controls.Select(c => Legacy(c, employee, day)).ToList());
            });

            app.MapGet("/app/v/1/template/{templateId}/person/{personId}", (HttpContext ctx, int templateId, int personId) =>
            {
                var caller = Api.Caller(ctx);
                var template = Template(templateId);
                var person = Person(caller, personId, template, false);
                var day = Api.QueryDate(ctx, "relevantdate") ?? DateTime.Today;
                var readOnly = person != caller;
                return Api.Json(new FormViewModel { Controls = template.Controls.Select(c => Fill(c, person, day, readOnly)).ToList() });
            });

            app.MapPost("/app/v/1/template/{templateId}/person/{personId}", async (HttpContext ctx, int templateId, int personId) =>
            {
                var caller = Api.Caller(ctx);
                var template = Template(templateId);
                var person = Person(caller, personId, template, true);
                var saved = await Api.Body<SaveViewModel>(ctx) ?? new SaveViewModel();
                var from = saved.relevantDate == DateTime.MinValue ? DateTime.Today : saved.relevantDate.Date;
                var changes = new List<FieldChange>();
                foreach (var field in saved.formValues ?? new List<ValueModel>())
                {
                    var control = Leaves(template.Controls).FirstOrDefault(c => c.DatasourceId == field.dId)
                        ?? throw Api.Error(400, "The form has no field " + field.dId + ".");
                    changes.Add(new FieldChange { DatasourceId = field.dId, From = from, Value = Check(control, field.value ?? string.Empty) });
                }
                person.FieldChanges.AddRange(changes);
                return Api.Text(changes.Count + " field(s) saved");
            });

            app.MapGet("/app/v/1/reporteelist", (HttpContext ctx) =>
            {
                var caller = Api.Caller(ctx);
                Template(Api.QueryInt(ctx, "templateid"));
                var reportees = !caller.ViewReporteeDetails ? Enumerable.Empty<Employee>()
                    : Api.QueryInt(ctx, "target") == 3 ? Api.Store.AllReportees(caller) : Api.Store.DirectReportees(caller);
                return Api.Json(reportees.OrderBy(e => e.Name).Select(e => new
                {
                    DisplayName = e.Name,
                    e.Code,
                    e.PersonId,
                    e.EmployeeId,
                    e.Terminated,
                    e.TerminationDate,
                    e.DateOfBirth
                }).ToList());
            });

            app.MapPost("/app/v/1/deviceregistration", async (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var posted = await Api.Body<PushDeviceRegistration>(ctx) ?? new PushDeviceRegistration();
                if (string.IsNullOrEmpty(posted.Handle))
                {
                    throw Api.Error(400, "The device handle is missing.");
                }
                var registration = Api.Store.PushRegistrations.FirstOrDefault(r => r.EmployeeId == employee.EmployeeId
                    && (r.Handle == posted.Handle || (posted.InstallationId != 0 && r.InstallationId == posted.InstallationId)));
                if (registration == null)
                {
                    registration = new PushRegistration { InstallationId = Api.Store.NewId(), EmployeeId = employee.EmployeeId };
                    Api.Store.PushRegistrations.Add(registration);
                }
                registration.ApplicationType = posted.ApplicationType;
                registration.DeviceName = posted.DeviceName;
                registration.Handle = posted.Handle;
                registration.Platform = posted.Platform;
                return Api.Text(registration.InstallationId.ToString());
            });

            app.MapPost("/app/v/1/deletedeviceregistration", async (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var posted = await Api.Body<DeleteModel>(ctx) ?? new DeleteModel();
                if (Api.Store.PushRegistrations.RemoveAll(r => r.EmployeeId == employee.EmployeeId && r.InstallationId == posted.Id) == 0)
                {
                    throw Api.Error(404, "The device registration was not found.");
                }
                return Api.Text("Device registration deleted");
            });

            app.MapGet("/app/v/1/notifications", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                return Api.Json(Notifications(employee).OrderByDescending(n => n.NotificationDate).ThenByDescending(n => n.Id)
                    .Select(n => new { n.Id, n.Message, n.NotificationDate, n.Read, n.Title, n.Type, n.Data }).ToList());
            });

            app.MapPut("/app/v/1/notifications", (HttpContext ctx) =>
            {
                var notifications = Notifications(Api.Caller(ctx)).ToList();
                notifications.ForEach(n => n.Read = true);
                return Api.Text(notifications.Count + " notification(s) read");
            });

            app.MapDelete("/app/v/1/notifications", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var count = Api.Store.Notifications.RemoveAll(n => n.EmployeeId == employee.EmployeeId);
                return Api.Text(count + " notification(s) deleted");
            });

            app.MapPut("/app/v/1/notifications/{id}", (HttpContext ctx, int id) =>
            {
                Notification(Api.Caller(ctx), id).Read = true;
                return Api.Text("Notification read");
            });

            app.MapDelete("/app/v/1/notifications/{id}", (HttpContext ctx, int id) =>
            {
                Api.Store.Notifications.Remove(Notification(Api.Caller(ctx), id));
                return Api.Text("Notification deleted");
            });
        }

        private static FormTemplate Template(int id)
        {
            return Api.Store.FormTemplates.FirstOrDefault(t => t.Id == id) ?? throw Api.Error(404, "The form was not found.");
        }

        /// <summary>
        /// Person 0 is the caller, who may open the templates granted to them and change their own
        /// values. Another person's personal details are for a manager with the right to see
        /// reportees' details, to read only.
        /// </summary>
        private static Employee Person(Employee caller, int personId, FormTemplate template, bool save)
        {
            var person = personId == 0 || personId == caller.PersonId ? caller : Api.Store.EmployeeByPerson(personId);
            var permitted = person == caller
                ? caller.FormTemplateIds.Contains(template.Id)
                : !save && caller.ViewReporteeDetails && Api.Store.Manages(caller, person) && template.Id == Api.Store.Company.PersonalDetailsFormTemplateId;
            if (!permitted)
            {
                throw Api.Error(403, NotPermitted);
            }
            return person;
        }

        private static IEnumerable<ControlViewModel> Leaves(IEnumerable<ControlViewModel> controls)
        {
            return controls.SelectMany(c => c.Controls != null && c.Controls.Count > 0 ? Leaves(c.Controls) : new[] { c });
        }

        private static ControlViewModel Fill(ControlViewModel control, Employee person, DateTime day, bool readOnly)
        {
            var copy = JsonConvert.DeserializeObject<ControlViewModel>(JsonConvert.SerializeObject(control));
            copy.ReadOnly = control.ReadOnly || readOnly;
            if (control.Controls != null && control.Controls.Count > 0)
            {
                copy.Controls = control.Controls.Select(c => Fill(c, person, day, readOnly)).ToList();
            }
            else if (control.ControlType != ControlUIType.Group)
            {
                copy.Value = person.FieldValue(control.DatasourceId, day);
            }
            return copy;
        }

        private static FormControlViewModel Legacy(ControlViewModel control, Employee employee, DateTime day)
        {
            if (control.Controls != null && control.Controls.Count > 0)
            {
                return new FormControlViewModel
                {
                    Type = FormControlViewModel.ControlType.Group,
                    Name = control.Label,
                    Controls = control.Controls.Select(c => Legacy(c, employee, day)).ToList()
                };
            }
            return new FormControlViewModel { Type = FormControlViewModel.ControlType.Field, Name = control.Label + ": " + employee.FieldValue(control.DatasourceId, day) };
        }

        /// <summary>
        /// The value as it is to be stored, checked against the field: not read-only, present if
        /// mandatory, and of the field's type. Dates are kept as yyyy-MM-dd.
        /// </summary>
        private static string Check(ControlViewModel control, string value)
        {
            value = value.Trim();
            if (control.ReadOnly)
            {
                throw Api.Error(403, control.Label + " cannot be changed.");
            }
            if (value.Length == 0)
            {
                return control.Mandatory ? throw Api.Error(400, control.Label + " is required.") : value;
            }
            var options = control.Config?.ComboOptions;
            if (options != null && options.Count > 0 && options.All(o => o[0] != value))
            {
                throw Api.Error(400, control.Label + " must be one of the options.");
            }
            switch (control.ValueType)
            {
                case ControlValueType.EmailType:
                    if (value.Length > 255 || value.IndexOf('@') < 1 || value.IndexOf('.', value.IndexOf('@')) < 0)
                    {
                        throw Api.Error(400, control.Label + " is not a valid email address.");
                    }
                    return value;
                case ControlValueType.IntegerType:
                    return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _) ? value : throw Api.Error(400, control.Label + " must be a whole number.");
                case ControlValueType.DecimalType:
                case ControlValueType.MoneyType:
                case ControlValueType.PercentageType:
                case ControlValueType.Rate5dpType:
                    return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _) ? value : throw Api.Error(400, control.Label + " must be a number.");
                case ControlValueType.DateType:
                    var formats = new[] { "dd/MMM/yyyy", "d/MMM/yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "d/M/yyyy" };
                    return DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                        ? date.ToString("yyyy-MM-dd") : throw Api.Error(400, control.Label + " is not a valid date.");
                case ControlValueType.BooleanType:
                    return value == "true" || value == "false" ? value : throw Api.Error(400, control.Label + " must be true or false.");
                default:
                    return value.Length <= 255 || control.ControlType == ControlUIType.TextArea ? value : throw Api.Error(400, control.Label + " must not be longer than 255 characters.");
            }
        }

        private static IEnumerable<NotificationEntry> Notifications(Employee employee)
        {
            return Api.Store.Notifications.Where(n => n.EmployeeId == employee.EmployeeId);
        }

        private static NotificationEntry Notification(Employee employee, int id)
        {
            return Notifications(employee).FirstOrDefault(n => n.Id == id) ?? throw Api.Error(404, "The notification was not found.");
        }
    }
}
