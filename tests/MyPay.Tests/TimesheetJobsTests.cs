/*
 * Exercises the timesheet screens and the smart timesheet API calls against the payroll server,
 * through an AppSession signed in as an employee or an approver. The screen tests open pages from
 * the drawer, pick pay runs and pay groups, enter amounts on the amount dialog's keys and find
 * list rows by their text, then match the screen text returned after each step. Within a
 * RecordingServer block every API call is answered by a local listener, which lets a test show how
 * a page handles an empty answer. The Core calls take a success callback and an error callback;
 * Answer turns them into a blocking call, and Call and Refusal assert which of the two came back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MyPay.Common.Model;
using MyPay.Common.Model.SmartTimesheet;
using MyPay.Core.API.SmartTimesheet;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using Xunit;
using TimeSheetApi = MyPay.Core.ServiceAccessLayer.API.TimeSheet;
using static MyPay.Common.Model.SmartTimesheet.TimesheetSummaryInfo;

namespace MyPay.Tests
{
    /// <summary>
    /// Tests run one at a time in this assembly, which the tests that change the synchronisation
    /// context or the default culture rely on.
    /// </summary>
    public class TimesheetJobsTests
    {
        /// <summary>
        /// Aroha's own timesheet opens on the newest run, the picker shows another run and
        /// back; with an overtime entry she submits the period, then withdraws the entry. A
        /// service that gives no user info leaves the page blank.
        /// </summary>
        [Fact]
        public void MyTimesheetPicksARunSubmitsThePeriodAndWithdraws()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                // While the recorder is running, every API call receives the body "null". The page
                // must then show its blank layout and must not leave the progress dialog open.
                using (new RecordingServer("null"))
                {
                    var blank = Open(session, "MY TIMESHEET");
                    Assert.Contains("LinearLayout txt_timesheet_blank", blank);
                    Assert.DoesNotContain("dialog progress", blank);
                }

                // With the recorder disposed, the drawer opens the timesheet again against the
                // real server. Submit for Period stays disabled until an entry is saved further
                // down.
                var sheet = Open(session, "MY TIMESHEET");
                Assert.Contains("txt_select_payrun \"PE 20 Dec 2026, Pay Run 303\"", sheet);
                Assert.Contains("list_my_timesheet 10 rows", sheet);
                Assert.Contains("\"Submit for Period\" disabled", sheet);

                // Picker index 1 is a run that is closed and has no entries, so New is disabled;
                // PickRun(0) goes back to the open run before the entry is added.
                var closed = PickRun(session, 1);
                Assert.Contains("txt_select_payrun \"PE 6 Dec 2026, Pay Run 302\"", closed);
                Assert.Contains("This pay run is closed. No timesheet was entered for this period.", closed);
                Assert.Contains("menu_new \"New\" disabled", closed);
                PickRun(session, 0);

                session.Device.Menu("menu_new");
                session.Device.Pick("spin_PayType", 2);
                EnterAmount(session, "2");
                sheet = session.Device.Menu("action_save");
                Assert.Contains("toast: Timesheet has been saved.", sheet);
                Assert.DoesNotContain("\"Submit for Period\" disabled", sheet);

                Assert.Contains("dialog \"Submit for Period\"", session.Device.Tap("btn_submit_all_timesheet"));
                sheet = session.Device.Dialog("Yes");
                Assert.Contains("txt_message_submit \"Your timesheet for this period has been submitted.\"", sheet);

                // Each row's checkbox id ends in "#" and its row number, so RowOf finds the row
                // showing the overtime pay type and its box is checked for withdrawal.
                session.Device.Check("cbDetailApproveTimesheet#" + RowOf(sheet, "Overtime x1.5"), true);
                Assert.Contains("dialog \"Withdraw Timesheet\"", session.Device.Tap("btn_withdraw_timesheet"));
                sheet = session.Device.Dialog("Yes");
                Assert.Contains("toast: Timesheet withdrawn successfully.", sheet);
                // Withdrawing removes only the checked overtime entry, and the list returns to the
                // ten rows it showed when first opened.
                Assert.Contains("list_my_timesheet 10 rows", sheet);
                Assert.DoesNotContain("Overtime", sheet);
            }
        }

        /// <summary>
        /// Ben edits a submitted entry on his home costing, adds one with the date picker, a
        /// costing from the dialog and a note, then deletes it with the time entry put on its day.
        /// The inactive pay type of the closed run he looked at first is no warning on this one.
        /// </summary>
        [Fact]
        public void AnEntryIsEditedAddedAndDeleted()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                Open(session, "MY TIMESHEET");
                // The closed run shows its inactive pay type; after going back to the open run,
                // the entry's detail must carry no warning about it.
                Assert.Contains("\"On Call Allowance\"", PickRun(session, 1));
                var sheet = PickRun(session, 0);
                Assert.Contains("txt_message_submit \"Your timesheet for this period has been submitted.\"", sheet);
                var entry = session.Device.Pick("list_my_timesheet", RowOf(sheet, "Overtime x1.5"));
                Assert.StartsWith("HomeActivity \"My Timesheet Details\"", entry);
                Assert.Contains("items: Kauri Bay Foods->Auckland->Operations (Home Costing)", entry);
                Assert.Contains("txt_Comment \"Stocktake\"", entry);
                Assert.DoesNotContain("notificationMessage", entry);
                // Changing the amount of an entry already submitted updates it in place; the
                // period stays submitted and the row shows the new value.
                EnterAmount(session, "2");
                sheet = session.Device.Menu("action_save");
                Assert.Contains("toast: Timesheet has been updated.", sheet);
                Assert.Contains("Your timesheet for this period has been submitted.", sheet);
                Assert.Contains("tvDetailApprovedTimesheetShowValue \"2\"", sheet);

                Assert.StartsWith("HomeActivity \"New Timesheet\"", session.Device.Menu("menu_new"));
                session.Device.Pick("spin_PayType", 3);
                session.Device.Tap("txt_Date");
                session.Device.Date("txt_Date", new DateTime(2026, 12, 10));
                // Date sets the picker and "positive" confirms it; the text box then shows the
                // chosen day in the form's own format.
                Assert.Contains("txt_Date \"Thu, 10 Dec 2026\"", session.Device.Dialog("positive"));
                EnterAmount(session, "1.5");
                // The costing dialog names the home department. The Payroll row's radio button is
                // chosen by its row number, and OK puts that costing into the form.
                var costing = session.Device.Tap("spin_Costing");
                Assert.Contains("lbl_HomeDepartment \"Kauri Bay Foods->Auckland->Operations\"", costing);
                session.Device.Tap("rbSelectDepartment#" + RowOf(costing, "Payroll"));
                Assert.Contains("items: Kauri Bay Foods->Auckland->Payroll", session.Device.Tap("btn_Ok"));
                session.Device.Type("txt_Comment", "Stock count");
                sheet = session.Device.Menu("action_save");
                Assert.Contains("toast: Timesheet has been saved.", sheet);
                Assert.Contains("txtTimesheetHomeCostBoxId \"Kauri Bay Foods->Auckland->Payroll\"", sheet);

                // A time entry on its day goes with it, after a warning.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                // A time entry is made through Core on the same day as the Payroll entry, so
                // withdrawing that entry afterwards must warn about it and delete it.
                Call<string>((callback, error) => Timesheet.CreateSmartTimesheetEntry(new SmartTimesheetEntryModel
                {
                    Date = new DateTime(2026, 12, 10), StartTime = new TimeSpan(9, 0, 0), EndTime = new TimeSpan(10, 0, 0), JobCostBoxId = 521
                }, callback, error));
                // The page is opened again so that the list is loaded from the server before the
                // entry is picked.
                sheet = Open(session, "MY TIMESHEET");
                entry = session.Device.Pick("list_my_timesheet", RowOf(sheet, "Payroll"));
                Assert.Contains("txt_Amount \"1.5\"", entry);
                Assert.Contains("Time entries already exist on this day. If you choose to continue they will be deleted.", session.Device.Tap("btn_WithdrawTimesheetEdit"));
                sheet = session.Device.Dialog("OK");
                Assert.Contains("toast: Timesheet withdrawn.", sheet);
                Assert.DoesNotContain("Payroll", sheet);
                // Index 3 of DailyHours is the fourth day from the start date passed in, the day
                // of both entries; zero hours there shows the time entry went along with the
                // withdrawal.
                var week = Call<WeeklyTimesheetSummaryInfo>((callback, error) => Summary.GetWeeklyTimesheetSummary(new DateTime(2026, 12, 7), DisplayFrequencyType.Weekly, callback, error));
                Assert.Equal(0m, week.DailyHours[3]);
            }
        }

        /// <summary>
        /// Aroha approves chloe's draft timesheet alone, then all of ben's pay group; each
        /// employee hears of it.
        /// </summary>
        [Fact]
        public void ReporteesTimesheetsAreApprovedSelectedAndAll()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                OpenApproval(session);
                // Pay group 1 holds one employee's draft timesheet. Checking its box changes the
                // button from Approve All to Approve Selected, and after approval Approve All is
                // disabled because nothing is left to approve.
                var list = PickPayGroup(session, 1);
                Assert.Contains("edittextSelectPayrunApprove \"PE 20 Dec 2026, Pay Run 402\"", list);
                Assert.Contains("tvApproveTimesheetName \"Chloe Martin\"", list);
                Assert.Contains("btnApproveTimesheet \"Approve Selected\"", session.Device.Check("cbApproveTimesheet", true));
                Assert.Contains("Are you sure you want to approve this timesheet?", session.Device.Tap("btnApproveTimesheet"));
                list = session.Device.Dialog("Approve");
                Assert.Contains("toast: Timesheet has been approved.", list);
                Assert.Contains("btnApproveTimesheet \"Approve All\" disabled", list);
                Assert.Contains("has approved your timesheet", AppSession.Get("/standin/pushes?username=chloe"));

                list = PickPayGroup(session, 0);
                Assert.Contains("tvApproveTimesheetName \"Ben Walker\"", list);
                // With nothing checked, the button approves every timesheet of the group and asks
                // about all of them.
                Assert.Contains("Are you sure you want to approve all timesheet(s)?", session.Device.Tap("btnApproveTimesheet"));
                Assert.Contains("btnApproveTimesheet \"Approve All\" disabled", session.Device.Dialog("Approve All"));
                Assert.Contains("has approved your timesheet", AppSession.Get("/standin/pushes?username=ben"));
            }
        }

        /// <summary>
        /// Aroha reminds the pay group whose run still has a draft; chloe gets the push and
        /// the mail. While a service with no pay run gives the blank page, a reminder sends nothing.
        /// </summary>
        [Fact]
        public void EmployeesAreNotifiedToEnterTimesheets()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                // Each call receives "[]", so there is no pay run to show and the page is blank;
                // confirming a reminder from that page must still not end in a crash.
                using (new RecordingServer("[]"))
                {
                    Assert.Contains("LinearLayout linearlayoutBlank", Open(session, "APPROVE TIMESHEET"));
                    session.Device.Menu("action_notifyTimesheet");
                    Assert.DoesNotContain("crash:", session.Device.Dialog("Yes"));
                }

                OpenApproval(session);
                PickPayGroup(session, 1);
                Assert.Contains("notify employees to enter their timesheets?", session.Device.Menu("action_notifyTimesheet"));
                Assert.Contains("toast: Employees have been notified.", session.Device.Dialog("Yes"));
                Assert.Contains("\"To\":\"chloe.martin@kauribay.example\",\"Subject\":\"Timesheet reminder\"", AppSession.Get("/standin/outbox"));
                Assert.Contains("EmployeeEnterTimesheetReminder", AppSession.Get("/standin/pushes?username=chloe"));
            }
        }

        /// <summary>
        /// Aroha opens ben's timesheet, reads the comment of a row and approves it there.
        /// </summary>
        [Fact]
        public void OneEmployeesTimesheetIsApprovedFromItsDetail()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                OpenApproval(session);
                PickPayGroup(session, 0);
                // The first employee's row opens their detail with six entries; tapping an entry
                // that has a comment shows it in a dialog.
                var detail = session.Device.Pick("lvTimesheet", 0);
                Assert.StartsWith("HomeActivity \"Approve Timesheet\"", detail);
                Assert.Contains("lvDetailTimesheetApprove 6 rows", detail);
                var comment = session.Device.Pick("lvDetailTimesheetApprove", RowOf(detail, "Overtime x1.5"));
                Assert.Contains("dialog \"Comment\"", comment);
                Assert.Contains("message \"Stocktake\"", comment);
                session.Device.Dialog("positive");
                Assert.Contains("approve this timesheet?", session.Device.Tap("btnDetailTimesheetApprove"));
                // Approving from the detail returns to the approval list with the approval done
                // and no progress dialog left.
                var list = session.Device.Dialog("Approve");
                Assert.StartsWith("HomeActivity \"APPROVE TIMESHEET\"", list);
                Assert.Contains("toast: Timesheet has been approved.", list);
                Assert.Contains("btnApproveTimesheet \"Approve All\" disabled", list);
                Assert.DoesNotContain("dialog progress", list);
            }
        }

        /// <summary>
        /// The entry form's checks: a pay type, an amount, a date the picker keeps within the run,
        /// a note cut at 255 characters; what the server refuses comes back as its message or as
        /// the form's own. On a phone whose numbers take a decimal comma an amount is kept as shown.
        /// </summary>
        [Fact]
        public void TheEntryFormChecksWhatItSends()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                Open(session, "MY TIMESHEET");
                session.Device.Menu("menu_new");
                // A 260-character note triggers the length message, and confirming it leaves the
                // first 255 characters in the box.
                var note = session.Device.Type("txt_Comment", new string('n', 260));
                Assert.Contains("message \"Please enter a comment with less than 255 characters.\"", note);
                Assert.Contains("txt_Comment \"" + new string('n', 255) + "\"", session.Device.Dialog("positive"));

                // Without a pay type, and then without an amount, the save is stopped on the form
                // with a message for each.
                Assert.Contains("message \"Please select a pay type.\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");
                session.Device.Pick("spin_PayType", 2);
                Assert.Contains("message \"Please enter a valid timesheet amount.\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");

                session.Device.Tap("txt_Date");
                // A date after the run's end is refused with a dialog naming the allowed range,
                // and the box keeps the last day of the run.
                Assert.Contains("dialog \"From: 20 Dec 2026\"", session.Device.Date("txt_Date", new DateTime(2026, 12, 21)));
                Assert.Contains("txt_Date \"Sun, 20 Dec 2026\"", session.Device.Dialog("positive"));

                EnterAmount(session, "25");
                // An amount of 25 is refused, and the form shows its own message.
                Assert.Contains("message \"Timesheet could not be saved.\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");

                session.Device.Tap("txt_Date");
                session.Device.Date("txt_Date", new DateTime(2026, 12, 8));
                session.Device.Dialog("positive");
                EnterAmount(session, "1");
                var duplicate = session.Device.Menu("action_save");
                // An entry on a day and costing that already has one comes back with the server's
                // message, and the progress dialog is closed.
                Assert.Contains("message \"A timesheet entry already exists for the same PGCP/day/costing/employee.\"", duplicate);
                Assert.DoesNotContain("dialog progress", duplicate);

                session.Device.Dialog("positive");
                var sheet = session.Device.Back();
                // The default culture applies to threads that have not set their own, so the app
                // formats and reads the amount with a decimal comma: 1.5 is shown as "1,5" and
                // saved back as "1,5".
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Assert.Contains("txt_Amount \"1,5\"", session.Device.Pick("list_my_timesheet", RowOf(sheet, "Overtime x1.5")));
                    session.Device.Type("txt_Comment", "Stocktake and tidy");
                    Assert.Contains("tvDetailApprovedTimesheetShowValue \"1,5\"", session.Device.Menu("action_save"));
                }
                finally
                {
                    // Runs even when an assertion fails, so later tests see the default culture
                    // again.
                    CultureInfo.DefaultThreadCurrentCulture = null;
                }
            }
        }

        /// <summary>
        /// The smart timesheet calls no screen makes, through Core against the server: job cost
        /// boxes, weekly and daily summaries, an entry read, changed, made and deleted, the week
        /// submitted.
        /// </summary>
        [Fact]
        public void SmartTimesheetCallsWorkAgainstTheServer()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                // The plain SynchronizationContext posts work to the thread pool, so a callback
                // can arrive while this thread waits inside Answer.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                var monday = new DateTime(2026, 12, 14);

                // The method group fits the call's shape directly; the third level of job cost
                // boxes lists its boxes in the order asserted.
                var levels = Call<IList<JobCostBoxLevel>>(MyPay.Core.API.SmartTimesheet.JobCostBox.GetJobCostBoxes);
                Assert.Equal(new[] { "Packing", "Delivery", "Documentation" }, levels[2].JobCostBoxes.Select(b => b.Name));

                var week = Call<WeeklyTimesheetSummaryInfo>((callback, error) => Summary.GetWeeklyTimesheetSummary(monday, DisplayFrequencyType.Weekly, callback, error));
                Assert.Equal(new DateTime(2026, 12, 20), week.EndDate);

                var day = Call<DailyTimesheetSummaryInfo>((callback, error) => Summary.GetDailyTimesheetSummary(monday, callback, error));
                Assert.Equal(new[] { "Jobs", "Fresh Produce", "Delivery" }, day.DailyTimeSheetInfos[1].JobCostBoxDisplayName);

                var entry = Call<SmartTimesheetEntryModel>((callback, error) => Timesheet.GetSmartTimesheetEntry(day.DailyTimeSheetInfos[0].Id, callback, error));
                Assert.Equal(511, entry.JobCostBoxId);
                // Hours is set to zero while the end time changes; the update then answers with
                // its confirmation text.
                entry.EndTime = new TimeSpan(11, 30, 0);
                entry.Hours = 0;
                Assert.Equal("Time entry updated", Call<string>((callback, error) => Timesheet.UpdateSmartTimesheetEntry(entry, callback, error)));

                // The create call answers with the new entry's id as a string, which is parsed to
                // read the entry back.
                var id = Call<string>((callback, error) => Timesheet.CreateSmartTimesheetEntry(new SmartTimesheetEntryModel
                {
                    Date = monday.AddDays(1), StartTime = new TimeSpan(9, 0, 0), EndTime = new TimeSpan(12, 0, 0), JobCostBoxId = 521, Note = "Customs forms"
                }, callback, error));
                var made = Call<SmartTimesheetEntryModel>((callback, error) => Timesheet.GetSmartTimesheetEntry(int.Parse(id), callback, error));
                Assert.Equal("Customs forms", made.Note);

                var delivery = day.DailyTimeSheetInfos[1];
                // Deleting takes both Id and Version of the entry as the daily summary gave them.
                Assert.Equal("Time entry deleted", Call<string>((callback, error) => Timesheet.DeleteSmartTimesheetEntry(new DeleteModel { Id = delivery.Id, Version = delivery.Version }, callback, error)));

                // Submitting the week moves the newly made entry from its earlier status to
                // Submitted.
                Call<string>((callback, error) => Summary.SubmitSmartTimesheets(monday, DisplayFrequencyType.Weekly, callback, error));
                made = Call<SmartTimesheetEntryModel>((callback, error) => Timesheet.GetSmartTimesheetEntry(int.Parse(id), callback, error));
                Assert.Equal(BaseSmartTimesheetEntry.EntryStatus.Submitted, made.Status);
            }
        }

        /// <summary>
        /// What the smart timesheet calls refuse before sending: a weekly summary of a daily
        /// frequency.
        /// </summary>
        [Fact]
        public void SmartTimesheetRefusalsComeBackAsMessages()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                var monday = new DateTime(2026, 12, 14);

                // Asking for a weekly summary with the Daily frequency is refused before anything
                // is sent, and the error callback carries this exact text.
                Assert.Equal("Incorrect DisplayFrequencyType for getting Weekly Timesheet Summary",
                    Refusal<WeeklyTimesheetSummaryInfo>((callback, error) => Summary.GetWeeklyTimesheetSummary(monday, DisplayFrequencyType.Daily, callback, error)));
            }
        }

        /// <summary>
        /// Picks a drawer item by title, the same way the sign-in tests do; the title enters the
        /// regex unescaped, so it must contain no special characters.
        /// </summary>
        static string Open(AppSession session, string menuTitle)
        {
            var drawer = session.Device.Menu("home");
            var row = Regex.Match(drawer, "\\[(\\d+)\\] TextView \"" + menuTitle + "\"");
            Assert.True(row.Success, menuTitle + " is not in the drawer");
            return session.Device.Pick("drawer_list", int.Parse(row.Groups[1].Value));
        }

        /// <summary>
        /// The approval opens on a run of a pay group (the one chosen before, else the newest of the
        /// first) and loads it.
        /// </summary>
        static void OpenApproval(AppSession session)
        {
            // The approval page must show a run label of the form "PE <date>, Pay Run <n>" with
            // its loading finished.
            var list = Open(session, "APPROVE TIMESHEET");
            Assert.Matches("edittextSelectPayrunApprove \"PE [^\"]+, Pay Run \\d+\"", list);
            Assert.DoesNotContain("dialog progress", list);
        }

        /// <summary>The pay run at that place among the runs of the picker (its status headers not counted).</summary>
        static string PickRun(AppSession session, int run)
        {
            // The picker's status headers have no radio button, so the index counts runs only: 0
            // is the newest and 1 the one before it.
            session.Device.Tap("txt_select_payrun");
            session.Device.Tap("rb_SelectPayRun#" + run);
            return session.Device.Tap("btn_confirm_select");
        }

        /// <summary>The pay group at that place in the approval's group picker.</summary>
        static string PickPayGroup(AppSession session, int group)
        {
            // Opens the group picker, chooses the group at that index and confirms with OK,
            // returning the list of that group's run.
            session.Device.Tap("edittextSelectPayGroupApprove");
            session.Device.Tap("rbSelectPayGroup#" + group);
            return session.Device.Tap("buttonOkDialog");
        }

        /// <summary>Types the amount on the amount dialog's keys and confirms it.</summary>
        static void EnterAmount(AppSession session, string amount)
        {
            // Maps each digit to its key name, so "1.5" taps btn_onevalue, btn_doublezerovalue for
            // the '.', then btn_fivevalue. Any character other than a digit or '.' falls outside
            // the array and throws.
            var keys = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
            session.Device.Tap("txt_Amount");
            // Clearing first means the typed keys replace the amount already shown rather than
            // being added to it.
            session.Device.Tap("btn_clear");
            foreach (var key in amount)
            {
                session.Device.Tap(key == '.' ? "btn_doublezerovalue" : "btn_" + keys[key - '0'] + "value");
            }
            session.Device.Dialog("positive");
        }

        /// <summary>The number of the first list row on the screen showing the text.</summary>
        static int RowOf(string screen, string text)
        {
            // Stays at -1 until a numbered line has been seen, so matching text above the first
            // row is never counted.
            var row = -1;
            // A row can span several lines, so the last "[n]" seen is kept: for "[0] Ordinary"
            // then "[1] Overtime x1.5" then "  Stocktake", looking for "Stocktake" returns 1.
            foreach (var line in screen.Split('\n'))
            {
                var number = Regex.Match(line, "^\\s*\\[(\\d+)\\]");
                if (number.Success)
                {
                    row = int.Parse(number.Groups[1].Value);
                }
                if (row >= 0 && line.Contains(text))
                {
                    return row;
                }
            }
            // Fails the test with the text it looked for when no row shows it.
            throw new Xunit.Sdk.XunitException("no row shows " + text);
        }

        /// <summary>Makes the call from this thread and waits for its answer; a failure fails the test.</summary>
        static T Call<T>(Action<Action<T>, Func<Exception, string, bool>> call)
        {
            // The failure message must be null: an answer through the error callback fails the
            // test even if a result came with it.
            var (result, failure) = Answer(call);
            Assert.Null(failure);
            return result;
        }

        /// <summary>Makes the call and gives the message it fails with.</summary>
        static string Refusal<T>(Action<Action<T>, Func<Exception, string, bool>> call)
        {
            // Only the message matters here; the test fails if the call succeeds.
            var (_, failure) = Answer(call);
            Assert.NotNull(failure);
            return failure;
        }

        static (T, string) Answer<T>(Action<Action<T>, Func<Exception, string, bool>> call)
        {
            var result = default(T);
            string failure = null;
            using (var done = new ManualResetEventSlim())
            {
                // Whichever callback comes first stores its value and releases the wait. The error
                // callback returns true, and its message string is kept as the failure.
                call(r => { result = r; done.Set(); }, (e, m) => { failure = m; done.Set(); return true; });
                // Ten seconds without either callback fails the test rather than leaving it
                // waiting.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "no answer came");
            }
            return (result, failure);
        }
    }
}
