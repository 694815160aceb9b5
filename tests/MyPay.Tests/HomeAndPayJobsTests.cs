using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MyPay.Tests
{
    /// <summary>
    /// The home pager, pay summary, leave balances, public holidays, payroll summary,
    /// payslips and payroll setup, each on the device against the payroll server.
    /// </summary>
    public class HomeAndPayJobsTests
    {
        /// <summary>The page last shown comes back when HOME is shown again.</summary>
        [Fact]
        public void TheHomePagerComesBackOnThePageLastShown()
        {
            using (var session = new AppSession())
            {
                session.Device.Start();
                session.Device.Tap("tv_accept");
                session.Device.Tap("btnAccept");
                var home = LogInSettingUpPin(session, "dan", "Rimu2026!");
                Assert.Contains("landing_fragment_viewpager page 0 of 4", home);
                Assert.StartsWith("HomeActivity \"LEAVE\"", session.Device.Pick("landing_fragment_viewpager", 1));
                Assert.StartsWith("HomeActivity \"Public Holiday\"", session.Device.Pick("landing_fragment_viewpager", 2));
                Assert.StartsWith("HomeActivity \"Payroll Summary\"", session.Device.Pick("landing_fragment_viewpager", 3));

                session.Device.Menu("home");
                Assert.StartsWith("HomeActivity \"PAYSLIP\"", session.Device.Pick("drawer_list", 1));
                session.Device.Menu("home");
                home = session.Device.Pick("drawer_list", 0);
                Assert.StartsWith("HomeActivity \"Payroll Summary\"", home);
                Assert.Contains("landing_fragment_viewpager page 3 of 4", home);
            }
        }

        /// <summary>
        /// The days to pay day on the wheel, ben's fortnightly and dan's monthly, then the
        /// last payslip and payroll setup links.
        /// </summary>
        [Fact]
        public void ThePayPageCountsTheDaysToPayDayAndLinksOn()
        {
            using (var session = new AppSession())
            {
                var home = session.SignIn("ben", "Tui2026!");
                Assert.StartsWith("HomeActivity \"PAY\"", home);
                Assert.Matches("NextPayDateTextView \"\\d\\d \\w+ \\d{4}\"", home);
                AssertWheel(home, payDay => 14);
                Assert.DoesNotContain("menu_balances", home);

                var payslip = session.Device.Tap("viewLastPayslipButton");
                Assert.StartsWith("HomeActivity \"PAYSLIP\"", payslip);
                Assert.Contains("textViewDayValue \"PAY DAY 9TH DEC 2026\"", payslip);
                Assert.Contains("ec=Payslip el=View Last Payslip", payslip);

                Assert.StartsWith("HomeActivity \"PAY\"", session.Device.Back());
                Assert.StartsWith("HomeActivity \"PAYROLL SETUP\"", session.Device.Tap("changePayrollSetupButton"));
            }
            using (var session = new AppSession())
            {
                // dan is paid monthly on the period's last day, so that day counts the period's days.
                AssertWheel(session.SignIn("dan", "Rimu2026!"), payDay => payDay.Day);
            }
        }

        /// <summary>The leave balances dialog from the leave page's toolbar menu.</summary>
        [Fact]
        public void LeaveBalancesShowFromTheLeavePage()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Assert.Contains("menu: leave_balances \"Leave Balances\"", session.Device.Pick("landing_fragment_viewpager", 1));
                var balances = session.Device.Menu("leave_balances");
                Assert.Contains("dialog \"Leave Balances\"", balances);
                Assert.Contains("leaveBalancesListView 1 rows", balances);
                Assert.Contains("LeaveAggregatedBalance_LeaveText \"Annual Leave\"", balances);
                Assert.Contains("LeaveAggregatedBalance_LeaveBalanceHeaderText \"2 Days\"", balances);
                Assert.DoesNotContain("dialog \"Leave Balances\"", session.Device.Back());
            }
        }

        /// <summary>
        /// The annual leave page: its balance with the gauge's pointer, a new annual leave
        /// request, sick leave the user does not have, and the approved leave.
        /// </summary>
        [Fact]
        public void TheLeavePageStartsRequestsAndShowsDetails()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                var leave = session.Device.Pick("landing_fragment_viewpager", 1);
                Assert.Contains("leave_balance_value \"2\"", leave);
                Assert.Contains("leave_balance_unit \"DAYS\"", leave);
                // Both dan and ben are entitled to the seeded 20 days a year.
                AssertGaugePointer(leave, 2m / 20);

                var request = session.Device.Tap("needABreak");
                Assert.StartsWith("HomeActivity \"NEW LEAVE\"", request);
                Assert.Contains("leaveRequestLeaveType \"Annual Leave\"", request);

                Assert.StartsWith("HomeActivity \"MY LEAVE\"", session.Device.Back());
                session.Device.Dialog("positive");
                session.Device.Menu("home");
                session.Device.Pick("drawer_list", 0);
                session.Device.Pick("landing_fragment_viewpager", 1);
                Assert.Contains("This leave type is unavailable. Please contact your payroll administrator for assistance.", session.Device.Tap("sickToday"));
                session.Device.Dialog("positive");

                var details = session.Device.Tap("viewDetails");
                Assert.StartsWith("HomeActivity \"MY LEAVE\"", details);
                Assert.Contains("ec=MyLeave el=View details", details);
            }
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                var leave = session.Device.Pick("landing_fragment_viewpager", 1);
                Assert.Contains("leave_balance_value \"5\"", leave);
                AssertGaugePointer(leave, 5m / 20);
            }
        }

        /// <summary>
        /// The holidays of the user's country, each year after the first under its separator,
        /// then of another from the chip.
        /// </summary>
        [Fact]
        public void PublicHolidaysOfAnotherCountry()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                var holidays = session.Device.Pick("landing_fragment_viewpager", 2);
                Assert.Contains("toolbar_country \"NZ\"", holidays);
                Assert.Contains("holiday_title \"Waitangi Day\"", holidays);
                Assert.Contains("tv_next_year \"LAST YEAR\"", holidays);
                Assert.Contains("tv_next_year \"NEXT YEAR\"", holidays);

                Assert.Contains("popup menu: action_country \"Select Country\", item \"New Zealand\", item \"Australia\"", session.Device.Tap("toolbar_country"));
                holidays = session.Device.Menu("Australia");
                Assert.Contains("toolbar_country \"AU\"", holidays);
                Assert.Contains("holiday_title \"Australia Day\"", holidays);
                Assert.DoesNotContain("Waitangi Day", holidays);
                Assert.DoesNotContain("dialog progress", holidays);
            }
        }

        /// <summary>Earnings and deductions with their shares over a chosen range, then a range with no pay.</summary>
        [Fact]
        public void PayrollSummaryOverAChosenRange()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                var summary = session.Device.Pick("landing_fragment_viewpager", 3);
                Assert.Contains("tv_from_to \"From ", summary);

                session.Device.Tap("tv_from_to");
                session.Device.Date("startDatePicker", new System.DateTime(2026, 11, 1));
                session.Device.Pick("tabHost", 1);
                session.Device.Date("endDatePicker", new System.DateTime(2026, 11, 30));
                summary = session.Device.Tap("btnSetDateRange");
                Assert.Contains("tv_from_to \"From 1 Nov 2026 to 30 Nov 2026\"", summary);
                Assert.Contains("tv_total_earnings \"$5,351.56\"", summary);
                // Each row's slice is its share of the earnings: $1,284 is 24% (86°), $161 is 3% (11°).
                Assert.Matches("SimplePieChart pie_chart\\s+circle .*\\s+arc 0\\.\\.86° to centre\\s+TextView tv_tax_name \"PAYE\"\\s+TextView tv_tax_amount \"\\$1,284\"", summary);
                Assert.Matches("SimplePieChart pie_chart\\s+circle .*\\s+arc 0\\.\\.11° to centre\\s+TextView tv_tax_name \"KiwiSaver Employee 3%\"\\s+TextView tv_tax_amount \"\\$161\"", summary);
                Assert.DoesNotContain("ln_warning", summary);

                session.Device.Tap("tv_from_to");
                session.Device.Date("startDatePicker", new System.DateTime(2020, 11, 1));
                session.Device.Pick("tabHost", 1);
                session.Device.Date("endDatePicker", new System.DateTime(2020, 11, 30));
                Assert.Contains("tv_total_earnings \"$0.00\"", session.Device.Tap("btnSetDateRange"));
            }
        }

        /// <summary>The latest payslip, an earlier one and back to the later one.</summary>
        [Fact]
        public void PayslipsLatestThenEarlierAndLater()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                session.Device.Menu("home");
                var payslip = session.Device.Pick("drawer_list", 1);
                Assert.Contains("textViewDayValue \"PAY DAY 9TH DEC 2026\"", payslip);
                Assert.Contains("imageViewDayForward disabled", payslip);
                Assert.Contains("textViewNetValue \"$1,876.33\"", payslip);
                Assert.Contains("Payslip_ExpandableChildComponentText \"Overtime x1.5\"", session.Device.Pick("listViewPayslipData", 0));

                payslip = session.Device.Tap("imageViewDayBackward");
                Assert.Contains("textViewDayValue \"PAY DAY 25TH NOV 2026\"", payslip);
                Assert.Contains("textViewNetValue \"$1,893.44\"", payslip);
                Assert.DoesNotContain("imageViewDayForward disabled", payslip);

                Assert.Contains("textViewDayValue \"PAY DAY 9TH DEC 2026\"", session.Device.Tap("imageViewDayForward"));
            }
        }

        /// <summary>The payslip is emailed with the password given.</summary>
        [Fact]
        public void EmailAPayslipWithAPassword()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                session.Device.Tap("viewLastPayslipButton");
                Assert.Contains("dialog \"Your payslip will be password protected.\"", session.Device.Tap("textViewEmailPayslip"));
                session.Device.Dialog("Enter Password");
                session.Device.Type("editTextPassword", "Secret99");
                Assert.Contains("message \"Payslip has been sent\"", session.Device.Dialog("positive"));

                var outbox = AppSession.Get("/standin/outbox");
                Assert.Contains("\"Attachment\":\"Payslip_E1002_20261206.pdf\",\"Password\":\"Secret99\"", outbox);
            }
        }

        /// <summary>
        /// An Australian employee's payroll setup: payroll details, bank account, no
        /// workplace giving, superannuation; the change request opens the mail app once.
        /// </summary>
        [Fact]
        public void PayrollSetupAndAChangeRequest()
        {
            using (var session = new AppSession())
            {
                session.SignIn("mia", "Banksia2026!");
                session.Device.Tap("changePayrollSetupButton");
                session.Device.Tap("headertextview");
                session.Device.Tap("headertextview#1");
                session.Device.Tap("headertextview#2");
                var setup = session.Device.Tap("headertextview#3");
                Assert.Contains("txt_MyProfileItemContent \"E1005\"", setup);
                Assert.Contains("txt_MyProfileItemContent \"$31.80\"", setup);
                Assert.Contains("txt_PayrollSetupBankAccountNumber \"032-001 87654321\"", setup);
                Assert.Contains("You have no workplace giving setup.", setup);
                Assert.Contains("txt_PayrollSetupValueDetailItem \"Harbour Super\"", setup);
                Assert.Contains("\"Superannuation Guarantee 12%\"", setup);

                Assert.StartsWith("(another app shows android.intent.action.CHOOSER \"Send mail...\")", session.Device.Tap("buttonRequestChange"));
                Assert.StartsWith("HomeActivity \"PAYROLL SETUP\"", session.Device.Back());
            }
        }

        /// <summary>
        /// Without annual leave the pager has three pages: a page index stored while the leave page
        /// was there comes back as the last page, the payroll summary shows its date, and the pay
        /// page's balances menu shows again after the public holiday page cleared it.
        /// </summary>
        [Fact]
        public void WithoutAnnualLeaveThePagerHasThreePages()
        {
            using (var session = new AppSession())
            {
                session.Device.Start();
                session.Device.Tap("tv_accept");
                session.Device.Tap("btnAccept");
                Android.App.Application.Context.GetSharedPreferences("MyPayPreferences", Android.Content.FileCreationMode.Private)
                    .Edit().PutInt("landingpage", 3).Commit();
                var home = LogInSettingUpPin(session, "mia", "Banksia2026!");
                Assert.StartsWith("HomeActivity \"Payroll Summary\"", home);
                Assert.Contains("landing_fragment_viewpager page 2 of 3", home);
                Assert.Contains("TextView payroll_summary_date", home);

                Assert.Contains("menu: menu_balances \"Balances\"", session.Device.Pick("landing_fragment_viewpager", 0));
                var holidays = session.Device.Pick("landing_fragment_viewpager", 1);
                Assert.StartsWith("HomeActivity \"Public Holiday\"", holidays);
                Assert.DoesNotContain("menu:", holidays);
                Assert.DoesNotContain("payroll_summary_date", holidays);
                Assert.Contains("menu: menu_balances \"Balances\"", session.Device.Pick("landing_fragment_viewpager", 0));
                var balances = session.Device.Menu("menu_balances");
                Assert.Contains("LeaveAggregatedBalance_LeaveText \"Personal/Carer's Leave\"", balances);
                Assert.Contains("LeaveAggregatedBalance_LeaveBalanceHeaderText \"22.8 Hours\"", balances);
            }
        }

        /// <summary>
        /// The payslip password: a blank one gets the app's message and a short one the server's,
        /// each asking again and sending nothing; a payroll summary starting after its end gets
        /// the server's message.
        /// </summary>
        [Fact]
        public void BadPasswordsAndRangesAreRefused()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                session.Device.Tap("viewLastPayslipButton");
                session.Device.Tap("textViewEmailPayslip");
                session.Device.Dialog("Enter Password");
                Assert.Contains("message \"Password field can not be blank!\"", session.Device.Dialog("positive"));
                Assert.Contains("EditText editTextPassword hint \"Password\"", session.Device.Dialog("positive"));
                session.Device.Type("editTextPassword", "abc");
                Assert.Contains("message \"The payslip password must be at least 6 characters long.\"", session.Device.Dialog("positive"));
                Assert.Contains("EditText editTextPassword hint \"Password\"", session.Device.Dialog("positive"));
                session.Device.Dialog("negative");
                Assert.Equal("[]", AppSession.Get("/standin/outbox"));

                session.Device.Menu("home");
                session.Device.Pick("drawer_list", 0);
                session.Device.Pick("landing_fragment_viewpager", 3);
                session.Device.Tap("tv_from_to");
                session.Device.Date("startDatePicker", new System.DateTime(2026, 12, 1));
                session.Device.Pick("tabHost", 1);
                session.Device.Date("endDatePicker", new System.DateTime(2026, 11, 1));
                Assert.Contains("message \"The start date must not be after the end date.\"", session.Device.Tap("btnSetDateRange"));
            }
        }

        /// <summary>
        /// A new starter with no payslips, no right to the payroll details form, no bank account
        /// and no KiwiSaver: each part says so and the rest still loads.
        /// </summary>
        [Fact]
        public void ANewStarterHasNoPayslipsAndLittleSetup()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Assert.Contains("toast: No payslip available", session.Device.Tap("viewLastPayslipButton"));

                session.Device.Menu("home");
                session.Device.Pick("drawer_list", 7);
                session.Device.Tap("headertextview");
                session.Device.Tap("headertextview#1");
                session.Device.Tap("headertextview#2");
                var setup = session.Device.Tap("headertextview#3");
                Assert.Contains("You do not have access to view your payroll details.", setup);
                Assert.Contains("You have no bank account setup.", setup);
                Assert.Contains("You have no payroll giving setup.", setup);
                Assert.Contains("You are currently not a KiwiSaver member.", setup);
                Assert.Contains("Button buttonRequestChange \"Request Change\"", setup);
            }
        }

        /// <summary>
        /// The PAY page's wheel: an arc from 0° for the days left to the pay day shown out of the
        /// days in the period, and the days left as its number, worked out for today as the app does.
        /// </summary>
        static void AssertWheel(string home, Func<DateTime, int> daysInPeriod)
        {
            var payDay = DateTime.ParseExact(Regex.Match(home, "NextPayDateTextView \"(.+?)\"").Groups[1].Value, "dd MMMM yyyy", CultureInfo.CurrentCulture);
            var days = daysInPeriod(payDay);
            var daysLeft = Math.Min(Math.Max((payDay - DateTime.Today).Days, 0), days);
            Assert.Matches($"WheelView wheelView\\s+arc 0\\.\\.{Math.Round(360.0 * daysLeft / days)}°\\s+text \"{daysLeft}\"", home);
        }

        /// <summary>
        /// The LEAVE page's gauge: its scale over the top half (180° to 360°) and its pointer from
        /// the centre at the balance's place on it, the entitlement standing at 96 of 100. The
        /// pointer's angle from the scale's left end is checked to within a degree, as the drawn
        /// ends are rounded.
        /// </summary>
        static void AssertGaugePointer(string leave, decimal balanceOfEntitlement)
        {
            var gauge = Regex.Match(leave, "GaugeView gauge_view\\s+arc 180\\.\\.360°\\s+line (-?\\d+),(-?\\d+)\\.\\.(-?\\d+),(-?\\d+)");
            Assert.True(gauge.Success, leave);
            var ends = gauge.Groups.Values.Skip(1).Select(g => double.Parse(g.Value)).ToArray();
            var angle = Math.Atan2(ends[1] - ends[3], ends[0] - ends[2]) * 180 / Math.PI;
            var expected = 1.8 * (double)Math.Round(balanceOfEntitlement * 96);
            Assert.InRange(angle, expected - 1, expected + 1);
        }

        /// <summary>Logs in from the login screen and sets up the PIN 4321 when asked; returns home.</summary>
        static string LogInSettingUpPin(AppSession session, string username, string password)
        {
            session.Device.Type("username", username);
            session.Device.Type("password", password);
            Assert.Contains("dialog \"Set up PIN\"", session.Device.Tap("login_button"));
            session.Device.Dialog("positive");
            session.Device.Type("pinEditText", "4321");
            session.Device.Tap("pinContinueButton");
            session.Device.Type("pinEditText", "4321");
            Assert.Contains("PIN setup is successful.", session.Device.Tap("pinContinueButton"));
            return session.Device.Dialog("positive");
        }
    }
}
