using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace MyPay.Tests
{
    /// <summary>
    /// My leave, sharing it, the leave-request screen with its attachment, and a
    /// manager's approvals and proxy, each on the device against the payroll server.
    /// </summary>
    public class LeaveJobsTests
    {
        /// <summary>
        /// Drawer positions passed to Open: My Leave is the third drawer item and Approve Leave the
        /// fourth.
        /// </summary>
        const int MyLeave = 2;
        const int ApproveLeave = 3;

        /// <summary>Ben's pending, approved and withdrawn tabs, then another date range.</summary>
        [Fact]
        public void MyLeaveShowsEachStatusOverAnotherRange()
        {
            // Runs as ben, whose pending, approved and withdrawn leave is seeded on the server.
            using (var session = new AppSession())
            {
                session.SignIn("ben", "Tui2026!");
                Open(session, MyLeave);
                // Position 0 is the Pending tab; the dump marks the selected tab with an asterisk.
                var leave = Tab(session, 0);
                Assert.Contains("tabs: Pending*, Approved, Withdrawn", leave);
                Assert.Contains("var_leaverequest_item_date \"Mon, 11 Jan 27 - Mon, 18 Jan 27\"", leave);
                Assert.Contains("var_leaverequest_item_leave_amount \"6 Days\"", leave);
                // Share is enabled on the pending tab but disabled on the withdrawn one, as the
                // later check shows.
                Assert.DoesNotContain("\"Share\" disabled", leave);

                var approved = Tab(session, 1);
                Assert.Contains("leaveRequestListView 4 rows", approved);
                Assert.Contains("\"Tue, 17 Nov 26\"", approved);
                Assert.Contains("var_leaverequest_item_leave_amount \"1 Day\"", approved);
                // The "#1" suffix taps the second row, which opens that request's details before
                // Back returns to the list.
                Assert.Contains("leaveRequestAmount \"1 Day\"", session.Device.Tap("leaverequest_line#1"));
                Assert.StartsWith("HomeActivity \"MY LEAVE\"", session.Device.Back());
                var withdrawn = Tab(session, 2);
                Assert.Contains("leaveRequestListView 1 rows", withdrawn);
                Assert.Contains("\"Share\" disabled", withdrawn);

                // The range picker reloads every tab; only leave inside 1 Oct to 30 Nov 2026
                // should remain.
                var range = SetRange(session, new DateTime(2026, 10, 1), new DateTime(2026, 11, 30));
                Assert.Contains("textview_from_to_date \"From 1 Oct 2026 to 30 Nov 2026\"", range);
                // The list stays on Withdrawn, the tab shown last, because the chosen tab outlives
                // the reload.
                Assert.Contains("tabs: Pending, Approved, Withdrawn*", range);
                approved = Tab(session, 1);
                Assert.Contains("\"Mon, 5 Oct 26 - Fri, 9 Oct 26\"", approved);
                Assert.DoesNotContain("10 Dec 26", approved);
                // The January request fell outside the new range, so the pending tab no longer
                // lists it.
                Assert.DoesNotContain("11 Jan 27", Tab(session, 0));
            }
        }

        /// <summary>
        /// Dan's new leave shared from the pending tab goes to the share chooser as text;
        /// coming back from it needs no login.
        /// </summary>
        [Fact]
        public void SharingUpcomingLeaveSendsItsDates()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, MyLeave);
                // Confirms the dialog that dan's My Leave page opens with; the tests that sign in
                // as ben or aroha skip this step.
                session.Device.Dialog("positive");
                session.Device.Menu("action_add_leave");
                // The 15 to 16 Dec request is saved first so that Share has upcoming leave to
                // send.
                NewLeave(session, new DateTime(2026, 12, 15), new DateTime(2026, 12, 16));
                session.Device.Menu("action_save");
                // Selects Pending so that Share acts on the upcoming leave.
                Tab(session, 0);

                var shared = session.Device.Menu("action_share");
                Assert.StartsWith("(another app shows android.intent.action.CHOOSER \"Sharing Options\")", shared);
                // The doubled backslashes match the newline escapes as the dump writes them; note
                // the long weekday names, unlike the list's short ones.
                Assert.Contains("subject \"Upcoming Leave\" text \"Please note my upcoming leave on the following date(s):"
                    + "\\n - Tuesday, 15 Dec 26 to Wednesday, 16 Dec 26\\n\"", shared);
                Assert.Contains("ec=ShareLeaveRequest el=Share Leave Request", shared);
                Assert.StartsWith("HomeActivity \"MY LEAVE\"", session.Device.Back());
            }
        }

        /// <summary>
        /// Dan asks for annual leave (type, dates, amount through the keypad, reason,
        /// comment), then changes its dates and comment, then withdraws it.
        /// </summary>
        [Fact]
        public void ANewLeaveRequestIsSavedChangedAndWithdrawn()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, MyLeave);
                // Dismisses the dialog dan's My Leave opens with; before a type is chosen, the new
                // request shows "Select Leave".
                session.Device.Dialog("positive");
                Assert.Contains("leaveRequestLeaveType \"Select Leave\"", session.Device.Menu("action_add_leave"));
                // 15 to 17 Dec counts 3 days against a balance of 2, so the amount is then
                // overridden.
                var request = NewLeave(session, new DateTime(2026, 12, 15), new DateTime(2026, 12, 17));
                Assert.Contains("leaveRequestAmount \"3 Days\"", request);
                Assert.Contains("leaveRequestBalance \"2 Days\"", request);
                Assert.Contains("leaveRequestReason \"Holiday\"", Choose(session, "leaveRequestReason", "Holiday"));
                // A typed amount replaces the counted days: 3 becomes 2.
                Assert.Contains("leaveRequestAmount \"2 Days\"", EnterAmount(session, "2"));
                session.Device.Type("leaveRequestComment", "Summer trip");
                var saved = session.Device.Menu("action_save");
                Assert.StartsWith("HomeActivity \"MY LEAVE\"", saved);
                Assert.Contains("toast: Saved successfully", saved);
                saved = Tab(session, 0);
                Assert.Contains("\"Tue, 15 Dec 26 - Thu, 17 Dec 26\"", saved);
                Assert.Contains("var_leaverequest_item_leave_amount \"2 Days\"", saved);

                request = session.Device.Tap("leaverequest_line");
                Assert.StartsWith("HomeActivity \"LEAVE REQUEST\"", request);
                Assert.Contains("leaveRequestStatus \"Pending\"", request);
                Assert.Contains("leaveRequestComment \"Summer trip\"", request);
                Assert.Contains("leaveRequestBalance \"2 Days\"", request);
                // Moving the end to 16 Dec makes the span 2 days, which matches the amount kept.
                Assert.Contains("leaveRequestAmount \"2 Days\"", SetDate(session, "leaveRequestEndDate", new DateTime(2026, 12, 16)));
                session.Device.Type("leaveRequestComment", "Short trip");
                Assert.Contains("toast: Saved successfully", session.Device.Menu("action_save"));
                Assert.Contains("\"Tue, 15 Dec 26 - Wed, 16 Dec 26\"", Tab(session, 0));

                session.Device.Tap("leaverequest_line");
                // Choosing Withdrawn in the status list and saving moves the request from Pending
                // to Withdrawn.
                Assert.Contains("leaveRequestStatus \"Withdrawn\"", Choose(session, "leaveRequestStatus", "Withdrawn"));
                session.Device.Menu("action_save");
                Assert.Contains("leaveRequestListView 1 rows", Tab(session, 0));
                Assert.Contains("\"Tue, 15 Dec 26 - Wed, 16 Dec 26\"", Tab(session, 2));
                var withdrawn = session.Device.Tap("leaverequest_line");
                // A withdrawn request is read-only: the comment is disabled and there is no save
                // action.
                Assert.Contains("leaveRequestComment \"Short trip\" hint \"Add a comment\" disabled", withdrawn);
                Assert.DoesNotContain("action_save", withdrawn);
            }
        }

        /// <summary>
        /// A photo chosen in the picker is shown, saved with the request and uploaded; the
        /// saved request fetches it from the server, and the viewer saves it to the pictures; after
        /// a failed download the viewer has nothing to save.
        /// </summary>
        [Fact]
        public void AnAttachmentIsUploadedViewedAndSavedToThePictures()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                // The picture is written before the leave screen opens; Answer later hands its
                // path back.
                var photo = Photo(session);
                Open(session, MyLeave);
                session.Device.Dialog("positive");
                session.Device.Menu("action_add_leave");
                NewLeave(session, new DateTime(2026, 12, 15), new DateTime(2026, 12, 16));
                Assert.StartsWith("(another app shows android.intent.action.CHOOSER \"Attach Photo\")", session.Device.Tap("leaveRequestChoosePhoto"));
                // Answer plays the chooser's reply, returning the picked file to the request
                // screen.
                var request = session.Device.Answer(photo);
                // The attachment gets the app's own file name, not photo.png; 33 B is the length
                // of the byte array Photo writes.
                Assert.Contains("leaveRequestAttachment \"SelvavanLeaveRequestAttachment.jpg (33 B)\"", request);
                var viewer = session.Device.Tap("leaveRequestAttachment");
                Assert.Contains("ImageView view_document image 40x30", viewer);
                // The viewer replaces the home toolbar, and its back button restores the NEW LEAVE
                // screen.
                Assert.DoesNotContain("Toolbar home_toolbar", viewer);
                Assert.Contains("Toolbar home_toolbar \"NEW LEAVE\"", session.Device.Tap("butback"));

                Assert.Contains("toast: Saved successfully", session.Device.Menu("action_save"));
                Assert.Contains("ImageView var_leaverequest_item_attached", Tab(session, 0));
                Assert.Contains("leaveRequestAttachment \"View attachment\"", session.Device.Tap("leaverequest_line"));
                Assert.Contains("ImageView view_document image 40x30", session.Device.Tap("leaveRequestAttachment"));
                var kept = session.Device.Tap("save_image_button");
                Assert.Contains("toast: Image saved.", kept);
                Assert.Contains("Toolbar home_toolbar \"LEAVE REQUEST\"", kept);
                // Single also asserts that exactly one DocumentFile picture was written.
                var picture = Directory.GetFiles(Path.Combine(session.DataFolder, "sdcard", "Pictures"), "DocumentFile_*.jpg").Single();
                // The saved picture must be byte for byte the photo that was uploaded.
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(picture));

                // After the reset, the next download of the attachment fails; saving from the
                // empty viewer must not crash the app.
                AppSession.Post("/standin/reset");
                session.Device.Tap("leaveRequestAttachment");
                Assert.DoesNotContain("crash", session.Device.Tap("save_image_button"));
            }
        }

        /// <summary>
        /// Aroha approves and withdraws her reportees' pending leave: one with the negative
        /// balance warning, the selected, and all; the approved tab shares each employee once.
        /// </summary>
        [Fact]
        public void AManagerApprovesAndWithdrawsReporteesLeave()
        {
            using (var session = new AppSession())
            {
                // Aroha is the manager whose reportees' pending leave is seeded.
                session.SignIn("aroha", "Kowhai2026!");
                Open(session, ApproveLeave);
                var pending = Tab(session, 0);
                Assert.Contains("leaveRequestListView 4 rows", pending);
                Assert.Contains("\"15.2 Hours\"", pending);
                // Splitting on the icon's id and skipping the first piece leaves one piece per
                // occurrence, e.g. "a X b" gives one; Single means exactly one row warns.
                Assert.Single(pending.Split("imv_negative_warning").Skip(1));
                Assert.Contains("Button leaveRequestApproveAllButton \"APPROVE ALL\"", pending);

                // Tapping a row's selector swaps APPROVE ALL for the buttons that act on the
                // selection.
                Assert.Contains("Button requestApproveButton \"APPROVE\"", session.Device.Tap("view_select_leaveapprove#0"));
                // The first row's leave exceeds its employee's 5 days, so approving it warns
                // instead of saving.
                var warning = session.Device.Tap("requestApproveButton");
                Assert.Contains("dialog \"Warning\"", warning);
                Assert.Contains("message \"The leave request would exceed this employee's Annual Leave balance of 5 Days.\"", warning);
                session.Device.Dialog("CANCEL");
                // Tapping the same selector again clears the selection and brings back APPROVE
                // ALL.
                Assert.Contains("leaveRequestApproveAllButton", session.Device.Tap("view_select_leaveapprove#0"));

                session.Device.Tap("view_select_leaveapprove#1");
                Assert.Contains("dialog \"Withdraw Leave\"", session.Device.Tap("requestWithdrawButton"));
                // The second row, Chloe Martin's, is withdrawn and leaves the pending list.
                pending = session.Device.Dialog("Yes");
                Assert.Contains("toast: Leave request(s) have been withdrawn", pending);
                Assert.DoesNotContain("Chloe Martin", pending);

                // APPROVE ALL takes the remaining rows; this confirmation has an APPROVE button,
                // unlike the "Approve all leave requests?" dialog in the other manager test.
                session.Device.Tap("leaveRequestApproveAllButton");
                pending = session.Device.Dialog("APPROVE");
                Assert.Contains("toast: Leave request(s) have been approved", pending);
                Assert.DoesNotContain("leaverequest_line", pending);
                Assert.DoesNotContain("leaveRequestApproveAllButton", pending);

                Assert.Contains("\"Mon, 11 Jan 27 - Mon, 18 Jan 27\"", Tab(session, 1));
                Assert.StartsWith("HomeActivity \"LEAVE REQUEST\"", session.Device.Tap("leaverequest_line"));
                Assert.StartsWith("HomeActivity \"APPROVE LEAVE\"", session.Device.Back());
                Tab(session, 1);
                // The range covers both employees' approved leave, from 17 Nov 2026 to the January
                // request.
                SetRange(session, new DateTime(2026, 11, 1), new DateTime(2027, 1, 31));
                var shared = session.Device.Menu("action_share");
                // The manager's share text groups dates under each employee's name.
                Assert.Contains("text \"Please note upcoming leave on the following date(s):\\nBen Walker\\n - Tuesday, 17 Nov 26\\n", shared);
                Assert.Contains("\\nChloe Martin\\n - Monday, 30 Nov 26\\n\"", shared);
                // Ben has both 17 Nov and the January leave in range, yet his name heads only one
                // group.
                Assert.Single(shared.Split("Ben Walker").Skip(1));
            }
        }

        /// <summary>
        /// Aroha's own leave needs an approver; an unknown name gives its error and the
        /// entry again, a known one is made her proxy for the leave's dates once it is saved.
        /// </summary>
        [Fact]
        public void AManagersLeaveAssignsAProxyForItsDates()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                Open(session, MyLeave);
                session.Device.Menu("action_add_leave");
                // Her balance of 10.5 days is enough, so the save stops only at the missing
                // approver.
                var request = NewLeave(session, new DateTime(2027, 1, 4), new DateTime(2027, 1, 6));
                Assert.Contains("leaveRequestAmount \"2 Days\"", request);
                Assert.Contains("leaveRequestBalance \"10.5 Days\"", request);
                // Her own leave cannot be saved until an approver is chosen.
                Assert.Contains("message \"Please select an approver\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");

                var proxy = session.Device.Tap("leaveRequestApprover");
                Assert.Contains("AutoCompleteTextView autocomplete_tableproxy hint \"Type a name\"", proxy);
                // A name that matches no one shows an error, then the entry dialog again with its
                // hint.
                session.Device.Type("autocomplete_tableproxy", "Nobody Here");
                Assert.Contains("\"The name you entered does not match anyone in the list. Please try again.\"", session.Device.Dialog("positive"));
                Assert.Contains("autocomplete_tableproxy hint \"Type a name\"", session.Device.Dialog("positive"));
                // Lower case still matches "Ben Walker", so the match ignores case.
                session.Device.Type("autocomplete_tableproxy", "ben walker");
                Assert.Contains("leaveRequestApprover \"Ben Walker\"", session.Device.Dialog("positive"));

                var saved = session.Device.Menu("action_save");
                Assert.StartsWith("HomeActivity \"MY LEAVE\"", saved);
                Assert.Contains("toast: Assigning proxy successful.", saved);
                Assert.Contains("has assigned you to approve leave from 4 Jan 2027 to 6 Jan 2027.", AppSession.Get("/standin/pushes?username=ben"));
            }
        }

        /// <summary>
        /// The request's checks stop a save with their texts: no leave type, the start after the
        /// end, a comment of 256 characters, no days, more than the balance; the keypad takes four
        /// decimals only, and its point is the decimal point on a phone set to German.
        /// </summary>
        [Fact]
        public void TheLeaveRequestChecksStopASave()
        {
            // The culture is saved here and restored after the session; under de-DE the amount
            // shows a comma.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, MyLeave);
                session.Device.Dialog("positive");
                session.Device.Menu("action_add_leave");
                Assert.Contains("message \"Please select a leave type\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");
                Assert.Contains("message \"Please select a leave type\"", session.Device.Tap("leaveRequestAmount"));
                session.Device.Dialog("positive");

                // Start 18 Dec is after end 15 Dec, which the save refuses.
                NewLeave(session, new DateTime(2026, 12, 18), new DateTime(2026, 12, 15));
                Assert.Contains("message \"The start date seems to be after the end date\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");
                // Moving the end to 25 Dec puts the dates in order, so the next check is the
                // comment.
                SetDate(session, "leaveRequestEndDate", new DateTime(2026, 12, 25));
                // 256 characters is refused; 255 is typed next, and the following save's message
                // is about the days instead.
                session.Device.Type("leaveRequestComment", new string('x', 256));
                Assert.Contains("message \"Please enter a comment with less than 255 characters.\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");
                session.Device.Type("leaveRequestComment", new string('x', 255));

                session.Device.Tap("leaveRequestAmount");
                // "2.1234" already has four decimals, so a fifth digit is refused with a toast.
                foreach (var key in "2.1234")
                {
                    session.Device.Tap(Key(key));
                }
                Assert.Contains("toast: Only 4 decimal places allowed.", session.Device.Tap(Key('5')));
                // Clear empties the amount; confirming it leaves no days, which the save then
                // reports.
                session.Device.Tap("btn_clear");
                session.Device.Dialog("positive");
                Assert.Contains("message \"Please enter the leave days\"", session.Device.Menu("action_save"));
                session.Device.Dialog("positive");

                // The keypad's point button enters the culture's separator, so 1.5 shows as "1,5".
                Assert.Contains("leaveRequestAmount \"1,5 Days\"", EnterAmount(session, "1.5"));
                // 3 days exceeds the 2-day balance; that dialog offers Ok and Cancel, and Cancel
                // stays on the request.
                EnterAmount(session, "3");
                var balance = session.Device.Menu("action_save");
                Assert.Contains("message \"The leave request would exceed your leave balance of 2 Days.\"", balance);
                Assert.Contains("buttons: positive \"Ok\", negative \"Cancel\"", balance);
                Assert.StartsWith("HomeActivity \"NEW LEAVE\"", session.Device.Dialog("Cancel"));
            }
            // Puts back the culture saved before the session, so later code on this thread runs
            // under it.
            CultureInfo.CurrentCulture = culture;
        }

        /// <summary>
        /// The balance a request is checked against is what the type holds when the leave starts:
        /// approved and pending leave starting earlier is taken off, the request itself is not.
        /// </summary>
        [Fact]
        public void ProjectedBalancesCountTheLeaveBefore()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, MyLeave);
                session.Device.Dialog("positive");
                session.Device.Menu("action_add_leave");
                NewLeave(session, new DateTime(2026, 12, 15), new DateTime(2026, 12, 16));
                session.Device.Menu("action_save");
                Tab(session, 0);
                // The saved request shows the full 2 days, as its own days are not taken off.
                Assert.Contains("leaveRequestBalance \"2 Days\"", session.Device.Tap("leaverequest_line"));

                Open(session, MyLeave);
                session.Device.Menu("action_add_leave");
                // 8 to 9 Dec starts before the pending 15 to 16 Dec leave, so nothing is taken
                // off: 2 days.
                Assert.Contains("leaveRequestBalance \"2 Days\"", NewLeave(session, new DateTime(2026, 12, 8), new DateTime(2026, 12, 9)));
                // Starting on 22 Dec puts the pending 2 days before it: 2 − 2 = 0 days.
                Assert.Contains("leaveRequestBalance \"0 Days\"", SetDate(session, "leaveRequestStartDate", new DateTime(2026, 12, 22)));
                SetDate(session, "leaveRequestEndDate", new DateTime(2026, 12, 23));
                // The 22 to 23 Dec request is then checked against that projected 0.
                Assert.Contains("message \"The leave request would exceed your leave balance of 0 Days.\"", session.Device.Menu("action_save"));
            }
        }

        /// <summary>
        /// A manager's changes to a reportee's request are checked against the employee's
        /// balance; approve all asks first when no balance goes below zero.
        /// </summary>
        [Fact]
        public void AManagersChangesWarnOfTheBalanceAndApproveAllAsksFirst()
        {
            using (var session = new AppSession())
            {
                session.SignIn("aroha", "Kowhai2026!");
                Open(session, ApproveLeave);
                Tab(session, 0);
                // The first pending row is Ben Walker's, with his 5-day balance.
                var request = session.Device.Tap("leaverequest_line");
                Assert.Contains("leaveRequestEmployeeName \"Ben Walker\"", request);
                Assert.Contains("leaveRequestBalance \"5 Days\"", request);
                // Approving his request from the detail screen checks it against the employee's
                // balance and warns; Cancel keeps the request unsaved.
                Choose(session, "leaveRequestStatus", "Approved");
                Assert.Contains("message \"The leave request would exceed this employee's leave balance of 5 Days.\"", session.Device.Menu("action_save"));
                session.Device.Dialog("Cancel");
                // Withdrawn needs no balance check, so the save goes through.
                Choose(session, "leaveRequestStatus", "Withdrawn");
                Assert.Contains("toast: Saved successfully", session.Device.Menu("action_save"));

                // No remaining request takes a balance below zero, so approve all asks a plain
                // confirmation.
                var ask = session.Device.Tap("leaveRequestApproveAllButton");
                Assert.Contains("message \"Approve all leave requests?\"", ask);
                Assert.Contains("buttons: positive \"Approve\", negative \"Cancel\"", ask);
                var approved = session.Device.Dialog("Approve");
                Assert.Contains("toast: Leave request(s) have been approved", approved);
                Assert.DoesNotContain("leaverequest_line", approved);
            }
        }

        /// <summary>
        /// Back from the picker without a photo keeps the request as it was, with no new login;
        /// a photo taken with the camera comes back as a bitmap and is attached.
        /// </summary>
        [Fact]
        public void ThePhotoAppComesBackToTheRequest()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Open(session, MyLeave);
                session.Device.Dialog("positive");
                session.Device.Menu("action_add_leave");
                session.Device.Tap("leaveRequestChoosePhoto");
                // Back from the picker returns no file, so the request stays without an
                // attachment.
                var back = session.Device.Back();
                Assert.StartsWith("HomeActivity \"NEW LEAVE\"", back);
                Assert.DoesNotContain("leaveRequestAttachment", back);

                Assert.StartsWith("(another app shows android.media.action.IMAGE_CAPTURE)", session.Device.Tap("leaveRequestTakePhoto"));
                Assert.Contains("leaveRequestAttachment \"SelvavanLeaveRequestAttachment.jpg (33 B)\"", session.Device.Answer(Photo(session)));
                // The camera reply is stored under the app's files folder with the attachment's
                // name.
                Assert.True(File.Exists(Path.Combine(session.DataFolder, "files", "SelvavanLeaveRequestAttachment.jpg")));
            }
        }

        /// <summary>
        /// A leave list's tab: the list opens on the tab last shown, which the app keeps while its
        /// process runs, as the tests' sessions do.
        /// </summary>
        static string Tab(AppSession session, int position) => session.Device.Pick("tablayout_approveleaveviewpager", position);

        /// <summary>
        /// Opens a drawer page by position and returns the page's dump.
        /// </summary>
        static string Open(AppSession session, int drawerPosition)
        {
            session.Device.Menu("home");
            return session.Device.Pick("drawer_list", drawerPosition);
        }

        /// <summary>On the new leave screen: annual leave over the dates.</summary>
        static string NewLeave(AppSession session, DateTime start, DateTime end)
        {
            // The type is chosen first, since without one the amount field refuses with a message;
            // the dump after the end date shows the counted amount.
            Choose(session, "leaveRequestLeaveType", "Annual Leave");
            SetDate(session, "leaveRequestStartDate", start);
            return SetDate(session, "leaveRequestEndDate", end);
        }

        /// <summary>
        /// Taps a field, picks the item in its list dialog and confirms; returns the screen after
        /// confirming.
        /// </summary>
        static string Choose(AppSession session, string id, string item)
        {
            session.Device.Tap(id);
            session.Device.Dialog(item);
            return session.Device.Dialog("positive");
        }

        /// <summary>
        /// Every request date field opens a picker named "picker", confirmed with positive.
        /// </summary>
        static string SetDate(AppSession session, string id, DateTime date)
        {
            session.Device.Tap(id);
            session.Device.Date("picker", date);
            return session.Device.Dialog("positive");
        }

        /// <summary>
        /// The range dialog sets the start on its first tab, then switches tabHost to its second
        /// tab for the end, and applies.
        /// </summary>
        static string SetRange(AppSession session, DateTime start, DateTime end)
        {
            session.Device.Tap("textview_from_to_date");
            session.Device.Date("startDatePicker", start);
            session.Device.Pick("tabHost", 1);
            session.Device.Date("endDatePicker", end);
            return session.Device.Tap("btnSetDateRange");
        }

        /// <summary>
        /// Types each character through Key, e.g. "1.5" taps one, the point and five, then
        /// confirms.
        /// </summary>
        static string EnterAmount(AppSession session, string amount)
        {
            session.Device.Tap("leaveRequestAmount");
            foreach (var key in amount)
            {
                session.Device.Tap(Key(key));
            }
            return session.Device.Dialog("positive");
        }

        /// <summary>
        /// Maps a digit to its keypad button, e.g. '2' to "btn_twovalue"; '.' is the button named
        /// doublezero. Any other character falls outside the array's ten entries and throws.
        /// </summary>
        static string Key(char key)
        {
            return key == '.' ? "btn_doublezerovalue"
                : "btn_" + new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }[key - '0'] + "value";
        }

        /// <summary>A picture of 40 by 30 (the PNG signature and header) in the device's data folder.</summary>
        static string Photo(AppSession session)
        {
            // Written into the session's data folder; the path is returned for Answer and for the
            // byte comparison.
            var path = Path.Combine(session.DataFolder, "photo.png");
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 40, 0, 0, 0, 30, 8, 2, 0, 0, 0, 0, 0, 0, 0 });
            return path;
        }
    }
}
