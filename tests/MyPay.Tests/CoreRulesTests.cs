/*
 * Checks core-library rules without a device: the paths and date formats the API calls build, how
 * pay and leave figures are shown, how leave requests are built and serialized, how the base
 * address is chosen, and that failed or finished requests leave no unobserved fault or open
 * connection. Tests that call the API run inside a RecordingServer given canned replies in order,
 * and NextRequest hands back each path it received. Several tests change static state such as the
 * current culture, ApiRequest.BaseUrl, Username and the app settings, which later tests see.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.MFA;
using MyPay.Common.Model.Payslip;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.ServiceAccessLayer.API;
using Newtonsoft.Json;
using Xunit;
using ChildrenModel = MyPay.Core.BusinessLayer.Model.TimeSheet.ChildrenModel;

namespace MyPay.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void ApiPathsCarryTheirDateFormats()
        {
            // Kept so the de-DE culture can be put back after the checks.
            var culture = CultureInfo.CurrentCulture;
            using (var server = new RecordingServer("null"))
            {
                // A culture that writes dates day-first with dots, so any date formatted by the
                // current culture would show in the paths; the expected paths show each call using
                // its own fixed format instead.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var date = new DateTime(2024, 3, 5);
                // Any error callback throws, so a failed call fails the test rather than going
                // unnoticed.
                Func<Exception, string, bool> fail = (e, m) => throw new Xunit.Sdk.XunitException(m);

                Leave.GetMyLeaveRequests(_ => { }, fail, date, date.AddDays(30));
                // Leave requests use day/month/year without leading zeros; the end date is 30 days
                // after 5 March, which is 4 April.
                Assert.Equal("/app/v/1/leaverequest?target=1&startdate=5/3/2024&enddate=4/4/2024", server.NextRequest());

                PayrollSummary.GetPayrollSummary(date, date.AddMonths(1), _ => { }, fail);
                // The payroll summary uses year-month-day with two-digit parts; AddMonths(1) gives
                // 5 April.
                Assert.Equal("/app/v/2/payrollsummary?fromdate=2024-03-05&todate=2024-04-05", server.NextRequest());

                Leave.GetProjectedLeaveBalance(date, 1, _ => { }, fail);
                // The projected balance uses a two-digit day but a one-digit month, and sends zero
                // for the request, person and employee ids.
                Assert.Equal("/app/v/2/getprojectedleavebalance?effectivedate=05-3-2024&leavetypeid=1&leaverequestid=0&personId=0&employeeId=0", server.NextRequest());

                ApiRequest.Username = "ana+pay@kauri.example";
                MFA.GetSetup(_ => { }, fail);
                // The '+' and '@' of the username are percent-encoded so the query keeps them.
                Assert.Equal("/app/v/1/mfa/setup?username=ana%2Bpay%40kauri.example", server.NextRequest());
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(".png", "image/png")]
        [InlineData(".pdf", "application/octet-stream")]
        [InlineData("", "application/octet-stream")]
        public void MimeTypeComesFromTheExtension(string extension, string mimeType)
        {
            // Of these cases only .png gets its own type; .pdf and an empty extension both fall
            // back to application/octet-stream.
            Assert.Equal(mimeType, ApiRequest.GetMIMEType(extension));
        }

        [Fact]
        public void PayrollSummaryStrings()
        {
            // Dollars with a thousands separator and two decimals.
            Assert.Equal("$1,234.50", new PayrollSummaryInfo { TotalEarnings = 1234.5f }.DisplayTotalEarningsString());
            var deduction = new DeductionInfo { Amount = 12.6f, Percentage = 0.25f };
            // The amount is shown as whole dollars, 12.6 rounded to $13.
            Assert.Equal("$13", deduction.DisplayAmountString());
            // A default deduction has amount zero and shows "$0".
            Assert.Equal("$0", new DeductionInfo().DisplayAmountString());
            // The percentage is stored as a fraction, 0.25, and shown as 25%.
            Assert.Equal("25%", deduction.ToPercentageString());
        }

        [Fact]
        public void BirthdaysThatAreNoDatesStayAsGiven()
        {
            // A day/month-name/year string is written out with the full month name.
            Assert.Equal("12 March 1981", "12/Mar/1981".ToBirthdayString());
            Assert.Equal("1/2", "1/2".ToBirthdayString());
            // Strings that are not valid dates, like 31 February, come back unchanged.
            Assert.Equal("31/02/2024", "31/02/2024".ToBirthdayString());
        }

        [Fact]
        public void FlatteningCostBoxesKeepsActiveLeavesAndTellsOfInactiveOnes()
        {
            // kept is passed by ref to both calls and collects leaves across them.
            IList<ChildrenModel> kept = new List<ChildrenModel>();
            var active = new ChildrenModel { IsLeafCostBox = true };
            // The call walks into Children and keeps the nested active leaf; false means no
            // inactive box was met.
            Assert.False(CostingHelper.FlattenAndFilterInactive(new List<ChildrenModel> { new ChildrenModel { Children = new List<ChildrenModel> { active } } }, ref kept));
            // An inactive leaf is not kept and makes the call return true.
            Assert.True(CostingHelper.FlattenAndFilterInactive(new List<ChildrenModel> { new ChildrenModel { IsLeafCostBox = true, Inactive = true } }, ref kept));
            // Only the active leaf from the first call is in the list.
            Assert.Equal(new[] { active }, kept);
        }

        /// <summary>
        /// A leave request saved with its attachment, new and then updated, when each upload's
        /// connection drops: the caller hears the request was saved without it; the save's reply
        /// is read as UTF-8.
        /// </summary>
        [Fact]
        public void LeaveSavedWhenItsUploadFails()
        {
            // Replies in order for the new save, its upload, the update and its upload; per the
            // summary the null replies are the uploads whose connection drops, and the first reply
            // carries non-ASCII letters to check UTF-8 reading.
            using (var server = new RecordingServer("{\"Id\":9,\"EmployeeName\":\"Zoë Māui\"}", null, "saved", null))
            {
                var request = MyPayLeaveRequest.NewLeaveRequest(null);
                // A real temp file, so each save also tries an upload.
                request.AttachmentFileInfo = new FileInfo(Path.GetTempFileName());
                // Outcomes arrive on callbacks, so a blocking collection lets the test wait up to
                // ten seconds for each.
                var outcomes = new BlockingCollection<object>();
                // Error messages land in the same collection, so a reported failure would fail the
                // casts and comparisons below.
                Func<Exception, string, bool> fail = (e, m) => { outcomes.Add(m); return true; };

                Leave.SaveNewLeaveRequest(request, outcomes.Add, fail);
                Assert.True(outcomes.TryTake(out var saved, TimeSpan.FromSeconds(10)), "no outcome");
                Assert.Equal("Zoë Māui", ((MyPayLeaveRequest)saved).EmployeeName);
                // The request is still handed back as saved, with the upload's error noted on it.
                Assert.NotNull(((MyPayLeaveRequest)saved).AttachmentErrorMessage);

                Leave.UpdateLeaveRequest(request, outcomes.Add, fail);
                Assert.True(outcomes.TryTake(out var updated, TimeSpan.FromSeconds(10)), "no outcome");
                // The update's outcome is the reply text itself.
                Assert.Equal("saved", updated);
                Assert.NotNull(request.AttachmentErrorMessage);
                request.AttachmentFileInfo.Delete();
            }
        }

        [Fact]
        public void AFailedRequestLeavesNoFaultUnobserved()
        {
            // Collecting first lets faults of earlier tests' tasks surface before the handler is
            // attached.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var unobserved = new List<Exception>();
            // Only WebExceptions are counted, so unrelated unobserved faults do not fail this
            // test.
            EventHandler<UnobservedTaskExceptionEventArgs> record = (sender, e) => unobserved.AddRange(e.Exception.Flatten().InnerExceptions.OfType<System.Net.WebException>());
            TaskScheduler.UnobservedTaskException += record;
            // A null reply makes the request fail.
            using (var server = new RecordingServer((string)null))
            {
                var failed = new BlockingCollection<string>();
                Leave.GetMyLeaveRequests(_ => { }, (e, m) => { failed.Add(m); return true; });
                Assert.True(failed.TryTake(out _, TimeSpan.FromSeconds(10)), "no error");
                // Gives any leftover task time to finish while the server is still up.
                Thread.Sleep(500);
            }
            // Collecting and finalizing now makes any unobserved task fault raise its event before
            // the handler is removed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            TaskScheduler.UnobservedTaskException -= record;
            Assert.Empty(unobserved);
        }

        [Fact]
        public void ADownloadedDocumentLeavesNoConnectionOpen()
        {
            using (var server = new RecordingServer("document"))
            {
                // The port of the server the download goes to, taken from the BaseUrl in use.
                var port = new Uri(ApiRequest.BaseUrl).Port;
                Assert.Equal("document", Leave.DownloadLeaveRequestDocument(5, (e, m) => true).Result.Content.ReadAsStringAsync().Result);
                var open = true;
                // Polls up to 50 times at 100 ms, about five seconds, for established connections
                // to that port to close.
                for (var i = 0; i < 50 && open; i++)
                {
                    Thread.Sleep(100);
                    open = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Any(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
                }
                Assert.False(open);
            }
        }

        [Fact]
        public void LeaveBalanceFigures()
        {
            var annual = new LeaveTypeSummary { LeaveTypeId = 1, Balance = 10m, PendingAmount = 2.5m, Unit = "Days" };
            Assert.Equal("10 Days", annual.GetBalanceDisplayText(false));
            // With pending leave taken off: 10 - 2.5 = 7.5.
            Assert.Equal("7.5 Days", annual.GetBalanceDisplayText(true));

            var inDays = new LeaveRequestInfo { Unit = "Days", LeaveDays = 3m, AmountTaken = 22.5m, ProjectedBalance = 2m };
            // In days the leave days are taken off: 2 - 3 = -1; AmountTaken is not used.
            Assert.Equal(-1m, inDays.GetProjectedBalanceReducedByLeaveTaken());
            // The display text shows the projected balance before reduction.
            Assert.Equal("2 Days", inDays.GetProjectedBalanceDisplayText());
            var inHours = new LeaveRequestInfo { Unit = "Hours", LeaveDays = 3m, AmountTaken = 22.5m, ProjectedBalance = 40m };
            // In hours AmountTaken is taken off instead: 40 - 22.5 = 17.5.
            Assert.Equal(17.5m, inHours.GetProjectedBalanceReducedByLeaveTaken());
        }

        [Fact]
        public void LeaveRequestsAreBuiltFromARowOrALeaveType()
        {
            var row = new LeaveRequestInfo
            {
                Id = 7,
                Status = "Pending",
                LeaveTypeSummary = new LeaveTypeSummary { LeaveTypeId = 2, Name = "Sick Leave" },
                StartDate = new DateTime(2024, 3, 5),
                EndDate = new DateTime(2024, 3, 6),
                Unit = "Days",
                LeaveDays = 2m
            };
            var group = new LeaveRequestData { EmployeeId = 11, EmployeeName = "Ana Tui", LeaveRequests = new List<LeaveRequestInfo> { row } };

            // Id, status and days come from the row, the employee from the group, and the leave
            // type id from the row's LeaveTypeSummary.
            var request = MyPayLeaveRequest.Create(row, group);
            Assert.Equal(new object[] { 7, 11, "Ana Tui", 2, "Pending", 2m }, new object[] { request.Id, request.EmployeeId, request.EmployeeName, request.LeaveTypeId, request.Status, request.LeaveDays });
            // Id 7 marks it as an existing request.
            Assert.False(request.IsNewLeaveRequest());

            var blank = MyPayLeaveRequest.NewLeaveRequest(null);
            Assert.True(blank.IsNewLeaveRequest());
            Assert.Equal(0, blank.LeaveTypeId);
            Assert.Equal(LeaveStatus.Pending.ToString(), blank.Status);
            blank.AttachmentFileInfo = new System.IO.FileInfo("leave.png");
            // The attachment file is left out of the JSON sent for the request.
            Assert.DoesNotContain("Attachment", JsonConvert.SerializeObject(blank));
        }

        [Fact]
        public void PayslipCategoriesFromJsonMatchByName()
        {
            var line = JsonConvert.DeserializeObject<PayslipLine>("{\"Category\":{\"Name\":\"Net Pay\"},\"ComponentAmount\":1200}");
            // A category read from JSON equals the static NetPay by its name.
            Assert.Equal(ComponentCategoryGroup.NetPay, line.Category);
            var byCategory = new Dictionary<ComponentCategoryGroup, int> { [line.Category] = 1 };
            // A new instance with the same name finds the key, so hashing and equality both go by
            // Name.
            Assert.True(byCategory.ContainsKey(new ComponentCategoryGroup { Name = "Net Pay" }));
            Assert.NotEqual(ComponentCategoryGroup.NetPay, new ComponentCategoryGroup { Name = "Earnings" });
        }

        [Fact]
        public void DeviceCodeHashesTokenThenDeviceId()
        {
            Assert.Equal("4JhJHMdopWiGvr0Qrz57j7k0sH0=", new Auth("Pixel", "Android", "ana", "device-1", "token-1").DeviceCode);
            // A null token gives the same code as an empty one.
            Assert.Equal(Auth.GetDeviceCode("device-1", string.Empty), new Auth("Pixel", "Android", "ana", "device-1", null).DeviceCode);
        }

        [Fact]
        public void BaseUrlFallsBackToTheAppSettingThenTheFixedAddress()
        {
            try
            {
                // With BaseUrl set twice, the later value is the one read.
                ConfigurationManager.ReadSettingsFromXml(XDocument.Parse(
                    "<configuration><appSettings><add key=\"BaseUrl\" value=\"http://first\"/><add key=\"BaseUrl\" value=\"http://127.0.0.1:5000/Api\"/></appSettings></configuration>"));
                // Null makes the getter fall back to the app setting.
                ApiRequest.BaseUrl = null;
                Assert.Equal("http://127.0.0.1:5000/Api", ApiRequest.BaseUrl);

                // A value set directly wins over the setting.
                ApiRequest.BaseUrl = "http://other";
                Assert.Equal("http://other", ApiRequest.BaseUrl);

                ConfigurationManager.ReadSettingsFromXml(XDocument.Parse("<configuration><appSettings/></configuration>"));
                ApiRequest.BaseUrl = null;
                // With no setting the getter falls back to the fixed address.
                Assert.Equal("https://payroll.example/Api", ApiRequest.BaseUrl);
            }
            finally
            {
                // Cleared so later readers fall back to the settings again.
                ApiRequest.BaseUrl = null;
            }
        }
    }
}
