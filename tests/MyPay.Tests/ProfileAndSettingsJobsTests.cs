/*
 * Drives the app end to end through an AppSession, whose Device taps, types, picks, checks
 * switches, opens menus and answers dialogs; each such call returns the whole current screen as
 * text, which the tests search with Contains, Matches and StartsWith. Each Fact signs in on its
 * own session, moves through the drawer with Open, and checks both the screen and what the server
 * or the preferences file now holds, read back through AppSession.Get and Post or the XML in the
 * session's data folder. Several tests post to /standin/reset partway through, and the assertions
 * that follow expect the next server request to fail and the screen to fall back. The two Theories
 * call the Core helpers directly, with no session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.ServiceAccessLayer.API;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyPay.Tests
{
    /// <summary>
    /// The profile, a reportee's profile, notifications, the settings and the two-factor
    /// device, each on the device against the payroll server, and the Core calls with no screen.
    /// </summary>
    public class ProfileAndSettingsJobsTests
    {
        /// <summary>The field checks hold the save back; saved values come back on the next visit.</summary>
        [Fact]
        public void MyProfileChecksItsFieldsAndKeepsWhatIsSaved()
        {
            // The using block disposes the session when the test ends, including when an assertion
            // fails.
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                var profile = Open(session, "EMPLOYEE INFO");
                // Nothing has been edited yet, so Save must start disabled.
                Assert.Contains("action_save \"Save\" disabled", profile);
                // Each call returns the whole screen, so only the result of the second header tap
                // is kept; by then both sections' fields are shown.
                session.Device.Tap("headertextview#1");
                profile = session.Device.Tap("headertextview#2");
                Assert.Contains("txt_MyProfileItemContent \"dan.fraser@kauribay.example\"", profile);
                Assert.Contains("txt_MyProfileItemContent \"Mere Fraser\"", profile);

                // Four edits go in together: an incomplete e-mail, two phone numbers and an
                // emptied field. Only the screen after the last edit is kept, because it carries
                // every error message at once.
                session.Device.Type("txt_MyProfileItemContent", "dan.fraser@");
                session.Device.Type("txt_MyProfileItemContent#1", "027 555 0499");
                session.Device.Type("txt_MyProfileItemContent#3", "");
                profile = session.Device.Type("txt_MyProfileItemContent#4", "027 555 0402");
                Assert.Contains("txt_error_msg \"This field should be an e-mail address", profile);
                Assert.Contains("txt_error_msg \"This field is required.\"", profile);
                // Saving while errors are shown opens a dialog instead of saving, and OK closes
                // it.
                Assert.Contains("There were validation errors when attempting to save your profile.", session.Device.Menu("action_save"));
                session.Device.Dialog("OK");

                // Only the e-mail and the emptied field are corrected. The two phone numbers typed
                // earlier are kept and are expected again after the reload.
                session.Device.Type("txt_MyProfileItemContent", "dan@kauribay.example");
                session.Device.Type("txt_MyProfileItemContent#3", "Mere Fraser-Hall");
                session.Device.Pick("profile_spinner", 2);
                profile = session.Device.Menu("action_save");
                Assert.Contains("toast: Saved successfully", profile);
                Assert.DoesNotContain("txt_error_msg", profile);

                // Going HOME and reopening the profile makes it show what the server saved rather
                // than what is still in the edited screen.
                Open(session, "HOME");
                Open(session, "EMPLOYEE INFO");
                session.Device.Tap("headertextview#1");
                profile = session.Device.Tap("headertextview#2");
                Assert.Contains("txt_MyProfileItemContent \"dan@kauribay.example\"", profile);
                Assert.Contains("txt_MyProfileItemContent \"027 555 0499\"", profile);
                Assert.Contains("txt_MyProfileItemContent \"Mere Fraser-Hall\"", profile);
                Assert.Contains("txt_MyProfileItemContent \"027 555 0402\"", profile);
                // After the reload, the spinner's saved choice must come back both as its
                // selection and as the text it shows.
                Assert.Matches("profile_spinner selected 1, items: Email \\| Phone \\| Post\\s+TextView \"Phone\"", profile);
            }
        }

        /// <summary>
        /// A manager picks a reportee by name (a wrong name asks again), reads their profile
        /// read-only, switches to another and goes back up to their own.
        /// </summary>
        [Fact]
        public void AManagerReadsAReporteesProfile()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                Open(session, "EMPLOYEE INFO");
                // The reportee button opens a name prompt with an autocomplete field.
                Assert.Contains("AutoCompleteTextView autocomplete_table", session.Device.Tap("buttonReportee"));
                session.Device.Type("autocomplete_table", "Nobody Here");
                // A name that matches nobody gets a mismatch dialog, and confirming it brings the
                // prompt back for another try.
                Assert.Contains("does not match anyone in the list", session.Device.Dialog("positive"));
                Assert.Contains("AutoCompleteTextView autocomplete_table", session.Device.Dialog("positive"));
                // The name is typed in lower case, and the next assertion expects it to open Ben
                // Walker's profile.
                session.Device.Type("autocomplete_table", "ben walker");

                Assert.StartsWith("ProfileReporteeActivity \"Ben Walker\"", session.Device.Dialog("positive"));
                var reportee = session.Device.Tap("headertextview#1");
                // A reportee's fields and switches are shown disabled, so the manager can only
                // read them.
                Assert.Contains("txt_MyProfileItemContent \"ben.walker@kauribay.example\" disabled", reportee);
                Assert.Contains("Switch swh_ToggleMyProfile unchecked disabled", reportee);
                // Tapping a row title does not enable that row's switch.
                Assert.Contains("Switch swh_ToggleMyProfile unchecked disabled", session.Device.Tap("txt_MyProfileItemTitle#4"));

                // From the reportee screen the same prompt can be opened again to switch to
                // another reportee.
                session.Device.Tap("btnReporteeDetail");
                session.Device.Type("autocomplete_table", "Chloe Martin");
                Assert.StartsWith("ProfileReporteeActivity \"Chloe Martin\"", session.Device.Dialog("positive"));
                Assert.Contains("txt_MyProfileItemContent \"Chloe\" disabled", session.Device.Tap("headertextview"));

                // The home menu returns to the manager's own profile. There the fields can be
                // edited again and Save succeeds.
                Assert.StartsWith("HomeActivity \"EMPLOYEE INFO\"", session.Device.Menu("home"));
                session.Device.Tap("headertextview#1");
                session.Device.Type("txt_MyProfileItemContent#1", "027 555 0111");
                Assert.Contains("toast: Saved successfully", session.Device.Menu("action_save"));
                session.Device.Tap("headertextview");
                // On the manager's own profile, tapping this title must not open a date picker.
                Assert.DoesNotContain("dialog \"Date of birth\"", session.Device.Tap("txt_MyProfileItemTitle#3"));
            }
        }

        /// <summary>
        /// A push to the device's PIN user raises the counter and the badge; the list clears
        /// both, a row opened is read on the server too, and Clear All empties it there.
        /// </summary>
        [Fact]
        public void NotificationsAreCountedListedReadAndCleared()
        {
            using (var session = new AppSession())
            {
                // The third argument sets PIN 1357 for ben at sign-in; the summary says the push
                // goes to the device's PIN user.
                session.SignIn("ben", "Tui2026!", "1357");
                // A web login posted for ben returns JSON whose Push field is a string map. That
                // map is delivered to the device as if it were a push.
                var push = JObject.Parse(AppSession.Post("/standin/weblogin?username=ben&browser=Firefox"))["Push"].ToObject<Dictionary<string, string>>();
                var home = session.Device.Push(push);
                Assert.Contains("notification_counter \"1\"", home);
                Assert.Contains("badge: 1", home);

                // Opening the list clears the launcher badge and the drawer counter.
                var list = Open(session, "NOTIFICATIONS");
                Assert.Contains("badge: 0", list);
                Assert.DoesNotContain("notification_counter", list);
                // Three rows are expected, and the first two are marked unread: the new login
                // request and a payslip.
                Assert.Contains("listViewNotifications 3 rows", list);
                Assert.Matches("\\[0\\]\\s+TextView notification_unread \"●\"\\s+TextView notification_title \"Login request\"", list);
                Assert.Matches("\\[1\\]\\s+TextView notification_unread \"●\"\\s+TextView notification_title \"Payslip\"", list);

                // Opening row 1 marks it read. After reopening the list, that row's pattern has
                // the title directly after the index, with no unread marker.
                session.Device.Pick("listViewNotifications", 1);
                Open(session, "HOME");
                list = Open(session, "NOTIFICATIONS");
                Assert.Matches("\\[1\\]\\s+TextView notification_title \"Payslip\"", list);

                // Clear All asks for confirmation first.
                Assert.Contains("Do you want to clear all notifications?", session.Device.Tap("clearNotifications"));
                Assert.Contains("listViewNotifications 0 rows", session.Device.Dialog("Clear All"));
                // Leaving and reopening the list shows it is empty on the server, not just on the
                // screen.
                Open(session, "HOME");
                Assert.Contains("listViewNotifications 0 rows", Open(session, "NOTIFICATIONS"));
            }
        }

        /// <summary>
        /// The switch asks for a PIN first; with one it registers the device for the server's
        /// pushes and removes it; a failed registration turns the switch off without sending a removal.
        /// </summary>
        [Fact]
        public void ThePushSwitchRegistersAndRemovesTheDevice()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, "SETTINGS");
                // With no PIN set, the switch raises exactly one dialog, counted as lines that
                // start with "dialog".
                var refused = session.Device.Check("notificationSwitch", true);
                Assert.Single(Regex.Matches(refused, "^dialog", RegexOptions.Multiline));
                Assert.Contains("In order to receive push notifications, a PIN must first be set up.", refused);
                var closed = session.Device.Dialog("positive");
                Assert.Contains("notificationSwitch \"Notifications\" unchecked", closed);
                Assert.DoesNotContain("dialog", closed);
                // The server has no device to push to for dan.
                Assert.Empty(HandlesOfAPushTo("dan"));

                Open(session, "LOGOUT");
                // Logging in again with a PIN is what lets the switch register the device.
                session.LogIn("dan", "Rimu2026!", "2580");
                Assert.Contains("notificationSwitch \"Notifications\" unchecked", Open(session, "SETTINGS"));
                Assert.Contains("notificationSwitch \"Notifications\" checked", session.Device.Check("notificationSwitch", true));
                // A push sent now has at least one device handle, so the registration reached the
                // server.
                Assert.NotEmpty(HandlesOfAPushTo("dan"));
                Open(session, "HOME");
                Assert.Contains("notificationSwitch \"Notifications\" checked", Open(session, "SETTINGS"));

                Assert.Contains("notificationSwitch \"Notifications\" unchecked", session.Device.Check("notificationSwitch", false));
                // Turning the switch off removes the device, so the server's next push has no
                // handles.
                Assert.Empty(HandlesOfAPushTo("dan"));

                // After the reset, the assertions expect the registration request to fail with a
                // single Session expired dialog. Closing that dialog leaves the switch off.
                AppSession.Post("/standin/reset");
                var failed = session.Device.Check("notificationSwitch", true);
                Assert.Single(Regex.Matches(failed, "^dialog", RegexOptions.Multiline));
                Assert.Contains("Session expired", failed);
                Assert.Contains("notificationSwitch \"Notifications\" unchecked", session.Device.Dialog("positive"));
            }
        }

        /// <summary>
        /// Fingerprint login on keeps the server's token, which showing the switch again
        /// leaves as it is; off drops it; a failed request sets the switch back without sending
        /// the opposite one.
        /// </summary>
        [Fact]
        public void TheFingerprintSwitchAsksTheServerOnce()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Assert.Contains("touchIdSwitch \"Fingerprint Login\" unchecked", Open(session, "SETTINGS"));
                Assert.Contains("touchIdSwitch \"Fingerprint Login\" checked", session.Device.Check("touchIdSwitch", true));
                // The whole touchidtoken element is captured, value included, so the later
                // Contains checks compare the very same token. If the element is missing, Value is
                // empty and the next assertion fails.
                var token = Regex.Match(Preferences(session), "<string name=\"touchidtoken\">[^<]+</string>").Value;
                Assert.NotEmpty(token);
                Open(session, "HOME");
                Assert.Contains("touchIdSwitch \"Fingerprint Login\" checked", Open(session, "SETTINGS"));
                // Showing the settings again must leave the stored token unchanged.
                Assert.Contains(token, Preferences(session));

                Assert.Contains("touchIdSwitch \"Fingerprint Login\" unchecked", session.Device.Check("touchIdSwitch", false));
                // Turning fingerprint login off writes FingerPrint false to the preferences.
                Assert.Contains("<boolean name=\"FingerPrint\" value=\"false\" />", Preferences(session));

                AppSession.Post("/standin/reset");
                var failed = session.Device.Check("touchIdSwitch", true);
                Assert.Single(Regex.Matches(failed, "^dialog", RegexOptions.Multiline));
                Assert.Contains("Error. Please try again later!", failed);
                Assert.Contains("touchIdSwitch \"Fingerprint Login\" unchecked", session.Device.Dialog("positive"));
                // After the failed request, the switch is back off and the stored flag is still
                // false.
                Assert.Contains("<boolean name=\"FingerPrint\" value=\"false\" />", Preferences(session));
            }
        }

        /// <summary>The PIN is asked twice and saved with the password; the next start logs in with it.</summary>
        [Fact]
        public void ChangingThePinNeedsThePasswordAndLogsInNextTime()
        {
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                Open(session, "SETTINGS");
                Assert.StartsWith("HomeActivity \"CHANGE PIN\"", session.Device.Tap("changePinSetting"));
                // A wrong password is entered with a valid PIN. The failure only shows when
                // Continue is tapped.
                EnterPin(session, "Kereru2026!", "2580");
                Assert.Contains("The password is incorrect.", session.Device.Tap("pinContinueButton"));
                // Dismissing the error returns to the PIN form.
                Assert.Contains("pinPasswordEditText", session.Device.Dialog("positive"));

                EnterPin(session, "Tui2026!", "2580");
                Assert.Contains("You have successfully saved the PIN.", session.Device.Tap("pinContinueButton"));
                Assert.StartsWith("HomeActivity \"SETTINGS\"", session.Device.Dialog("positive"));

                // Restart starts the app again. With a PIN saved, it opens on the PIN login screen
                // instead of the password login.
                Assert.StartsWith("LoginPinActivity", session.Restart());
                // Each character of the string is tapped as its own keypad button, keypadBtn2
                // through keypadBtn0. A correct PIN leads on to the code authentication screen.
                foreach (var digit in "2580")
                {
                    session.Device.Tap("keypadBtn" + digit);
                }
                Assert.StartsWith("CodeAuthenticationActivity", session.Device.Screen());
            }
        }

        /// <summary>
        /// A wrong old password, a new one the server refuses, then a change; the new
        /// password logs in after logging out.
        /// </summary>
        [Fact]
        public void ChangingThePasswordShowsEachOutcome()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, "SETTINGS");
                Assert.StartsWith("HomeActivity \"CHANGE PASSWORD\"", session.Device.Tap("changePasswordSetting"));
                // The old password is wrong, so the server refuses; OK returns to the empty form.
                var screen = ChangePassword(session, "Kauri2026!", "Totara2027");
                Assert.Contains("The password you entered is incorrect.", screen);
                Assert.Contains("EditText oldPasswordEditText hint", session.Device.Dialog("OK"));

                // The new password has only six characters. It is refused with both a toast and a
                // dialog, and Done keeps the change-password screen open.
                screen = ChangePassword(session, "Rimu2026!", "totara");
                Assert.Contains("toast: The new password must be at least 8 characters long", screen);
                Assert.Contains("Your password could not be changed.", screen);
                Assert.StartsWith("HomeActivity \"CHANGE PASSWORD\"", session.Device.Dialog("Done"));

                // With the right old password and an eight-or-more character new one, the change
                // succeeds and Done returns to Settings.
                Assert.Contains("Your password has been changed successfully.", ChangePassword(session, "Rimu2026!", "Totara2027"));
                Assert.StartsWith("HomeActivity \"SETTINGS\"", session.Device.Dialog("Done"));

                Assert.StartsWith("LoginActivity", Open(session, "LOGOUT"));
                // Logging in with the new password after logging out shows the server now holds
                // it.
                session.LogIn("dan", "Totara2027");
            }
        }

        /// <summary>Register this device, then one tap asks only to deregister it, which logs out.</summary>
        [Fact]
        public void TheDeviceIsRegisteredThenDeregisteredWithOnePrompt()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, "SETTINGS");
                // No device has been registered for dan yet.
                Assert.Contains("You have not registered MyPay on any devices.", session.Device.Tap("manageDeviceSetting"));
                // Registering first asks to enable two-factor authentication, and confirming
                // registers this device.
                Assert.Contains("dialog \"Enable Two-Factor Authentication\"", session.Device.Tap("managedevice_manageDeviceButton"));
                var registered = session.Device.Dialog("positive");
                Assert.Contains("managedevice_modelText \"Stand-in device\"", registered);
                Assert.Contains("managedevice_manageDeviceButton \"Deregister this device\"", registered);

                // Once registered, the same button offers only deregistration, behind exactly one
                // confirmation dialog. Confirming logs out to the login screen.
                var prompt = session.Device.Tap("managedevice_manageDeviceButton");
                Assert.Single(Regex.Matches(prompt, "^dialog", RegexOptions.Multiline));
                Assert.Contains("dialog \"Deregister Device\"", prompt);
                Assert.StartsWith("LoginActivity", session.Device.Dialog("positive"));
            }
        }

        /// <summary>
        /// The Core calls no screen makes: the latest version against this one, the next pay day
        /// (the one the pay page shows) and the leave balances.
        /// </summary>
        [Fact]
        public void CoreCallsWithNoScreenAnswerFromTheServer()
        {
            using (var session = new AppSession())
            {
                // The home screen returned by sign-in is kept so it can be checked against the
                // next pay date fetched below.
                var home = session.SignIn("dan", "Rimu2026!");
                // Gives this thread a default SynchronizationContext, whose Post queues work to
                // the thread pool. If the Core posts its callbacks through the current context,
                // they then run there rather than waiting on this thread, which Call blocks.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

                var latest = Call<string>(Configuration.GetLatestMyPayVersion);
                Assert.Equal("1.0.0", latest);
                // 1.0.0 is newer than 0.9.12 because the parts are compared as numbers. An equal
                // version offers no update.
                Assert.True(MyPayVersionHelper.IsUpdateAvailable(latest, "0.9.12"));
                Assert.False(MyPayVersionHelper.IsUpdateAvailable(latest, "1.0.0"));

                var next = Call<NextPayDateInfo>(Summary.GetNextPayDateInfo);
                // The date formatted as a two-digit day, the full month name and a four-digit year
                // must be the one the home screen shows.
                Assert.Contains($"NextPayDateTextView \"{next.NextDCDate:dd MMMM yyyy}\"", home);
                // The days remaining must lie between zero and the length of the pay period, both
                // ends included.
                Assert.InRange(next.GetDaysRemaining(), 0, next.GetDaysInPeriod());

                // The lambda fills in GetLeaveSummary's leading bool so the call fits the
                // two-callback shape that Call expects.
                var leave = Call<IList<LeaveTypeSummary>>((callback, error) => Leave.GetLeaveSummary(true, callback, error));
                Assert.Equal("Annual Leave", leave.Single().Name);
                Assert.Equal("2 Days", leave.Single().GetBalanceDisplayText(false));
            }
        }

        /// <summary>
        /// Empty or null fails only when the field is mandatory. "a@b" fails the e-mail check.
        /// 3000000000 is above Int32.MaxValue, 2147483647. "12a" is not all digits. A Money value
        /// with three decimals is refused and one with two is accepted.
        /// </summary>
        [Theory]
        [InlineData("", "Text", true, "This field is required.")]
        [InlineData(null, "Text", true, "This field is required.")]
        [InlineData("", "Email", false, null)]
        [InlineData("mere.fraser@example.org", "Email", true, null)]
        [InlineData("a@b", "Email", false, "This field should be an e-mail address")]
        [InlineData("3000000000", "Integer", false, "The value of this field should between")]
        [InlineData("12a", "Integer", false, "Must be an integer with characters 0 - 9")]
        [InlineData("not a link", "Hyperlink", false, "Invalid URL format.")]
        [InlineData("see notes.txt", "Hyperlink", false, "Invalid URL format.")]
        [InlineData("https://www.example.com/leave?id=5", "Hyperlink", false, null)]
        [InlineData("$12.345", "Money", false, "Must be a monetary value")]
        [InlineData("$12.34", "Money", false, null)]
        public void ProfileFieldsAreCheckedByTheirValueType(string value, string type, bool mandatory, string message)
        {
            // shown stays null unless the check calls its message callback.
            string shown = null;
            // The check returns true for a valid value and passes any error message to the
            // callback. The return must be true exactly when no message is expected.
            Assert.Equal(message == null, value.IsCorrectControlValue(type, mandatory, m => shown = m));
            if (message == null)
            {
                Assert.Null(shown);
            }
            else
            {
                // Only the start is compared, so a message may go on with more text, such as the
                // allowed range.
                Assert.StartsWith(message, shown);
            }
        }

        /// <summary>
        /// Versions are compared part by part as numbers, so 1.2.10 beats 1.2.9. Versions with
        /// different part counts, or with a part that is not a number, never count as an update.
        /// </summary>
        [Theory]
        [InlineData("1.2.10", "1.2.9", true)]
        [InlineData("1.2.9", "1.2.10", false)]
        [InlineData("1.2.0", "1.2.0", false)]
        [InlineData("1.3", "1.2.0", false)]
        [InlineData("1.x.0", "1.2.0", false)]
        public void AnUpdateIsANewerVersionOfAsManyParts(string latest, string current, bool available)
        {
            Assert.Equal(available, MyPayVersionHelper.IsUpdateAvailable(latest, current));
        }

        /// <summary>
        /// Opens the drawer through the home menu, finds the row whose text is the given title, and
        /// picks that row by its index, returning the new screen. For example, a drawer line "[3]
        /// TextView "SETTINGS"" yields Pick("drawer_list", 3). The title goes into the pattern as
        /// it is, so it must not contain regex metacharacters.
        /// </summary>
        static string Open(AppSession session, string menuTitle)
        {
            var drawer = session.Device.Menu("home");
            var row = Regex.Match(drawer, "\\[(\\d+)\\] TextView \"" + menuTitle + "\"");
            Assert.True(row.Success, menuTitle + " is not in the drawer");
            return session.Device.Pick("drawer_list", int.Parse(row.Groups[1].Value));
        }

        /// <summary>
        /// Fills the password and the PIN, taps Continue, then types the PIN again as the
        /// confirmation. The final Continue is left to the caller, which reads the outcome from
        /// that tap.
        /// </summary>
        static void EnterPin(AppSession session, string password, string pin)
        {
            session.Device.Type("pinPasswordEditText", password);
            session.Device.Type("pinEditText", pin);
            session.Device.Tap("pinContinueButton");
            session.Device.Type("pinEditText", pin);
        }

        /// <summary>
        /// The confirmation field always gets the new password, so any refusal comes from the old
        /// password or from the new one's rules.
        /// </summary>
        static string ChangePassword(AppSession session, string oldPassword, string newPassword)
        {
            session.Device.Type("oldPasswordEditText", oldPassword);
            session.Device.Type("newPasswordEditText", newPassword);
            session.Device.Type("confirmPasswordEditText", newPassword);
            return session.Device.Tap("changePasswordButton");
        }

        /// <summary>The devices the server sends a new push for the user to.</summary>
        static JArray HandlesOfAPushTo(string username)
        {
            // A web login makes the server send a new push for the user. The last entry in the
            // user's push list is that push, and its Handles are the devices it went to; an empty
            // array means none is registered.
            AppSession.Post("/standin/weblogin?username=" + username);
            return (JArray)JArray.Parse(AppSession.Get("/standin/pushes?username=" + username)).Last["Handles"];
        }

        static string Preferences(AppSession session)
        {
            // Reads the app's shared preferences XML from the session's data folder as raw text,
            // so callers can search it for elements.
            return File.ReadAllText(Path.Combine(session.DataFolder, "shared_prefs", "MyPayPreferences.xml"));
        }

        /// <summary>Makes the call from this thread and waits for its answer; a failure fails the test.</summary>
        static T Call<T>(Action<Action<T>, Func<Exception, string, bool>> call)
        {
            var result = default(T);
            string failure = null;
            using (var done = new ManualResetEventSlim())
            {
                // The success callback stores the result and the error callback stores the message
                // and returns true. Both set the event, so whichever arrives ends the wait.
                call(r => { result = r; done.Set(); }, (e, m) => { failure = m; done.Set(); return true; });
                // Waits at most ten seconds; no answer in that time fails the test.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "no answer came");
            }
            // An error message means the call failed, so the test fails before returning the
            // default result.
            Assert.Null(failure);
            return result;
        }
    }
}
