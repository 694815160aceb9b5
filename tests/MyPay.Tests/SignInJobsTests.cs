using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyPay.Tests
{
    /// <summary>
    /// First launch, sign-in, two-factor, PIN and fingerprint, push approval and log out,
    /// run on the device against the payroll server as a user runs them.
    /// </summary>
    public class SignInJobsTests
    {
        /// <summary>
        /// Accepting on the first terms screen only opens a web page; leaving the app from there
        /// and restarting shows the terms again, and only accepting through to btnAccept reaches
        /// the login screen.
        /// </summary>
        [Fact]
        public void TheTermsComeAgainUntilAcceptedThenTheLogin()
        {
            using (var session = new AppSession())
            {
                Assert.StartsWith("TermOfUseStartActivity", session.Device.Start());
                Assert.Contains("MyPayWebView webviewMyNotifications page", session.Device.Tap("tv_accept"));
                Assert.StartsWith("(no screen of the app", session.Device.Tap("tvBack"));
                Assert.StartsWith("TermOfUseStartActivity", session.Restart());
                session.Device.Tap("tv_accept");
                Assert.StartsWith("LoginActivity", session.Device.Tap("btnAccept"));
            }
        }

        /// <summary>
        /// The Done action of the password box submits the form the same way the login button does,
        /// and the PIN offer that follows can be cancelled straight to the home screen's PAY page.
        /// </summary>
        [Fact]
        public void TheKeyboardsDoneKeyLogsInWithThePasswordTyped()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                session.Device.Type("username", "dan");
                session.Device.Type("password", "Rimu2026!");
                var screen = session.Device.Done("password");
                Assert.StartsWith("LoginActivity", screen);
                Assert.Contains("dialog \"Set up PIN\"", screen);
                Assert.StartsWith("HomeActivity \"PAY\"", session.Device.Dialog("Cancel"));
            }
        }

        [Fact]
        public void APinLogsIn()
        {
            using (var session = new AppSession())
            {
                // The third argument of SignIn is the PIN set during sign-in, which is what makes
                // the next start open on the PIN keypad rather than the password form.
                session.SignIn("dan", "Rimu2026!", "2580");
                Assert.StartsWith("LoginPinActivity", session.Restart());
                Assert.StartsWith("HomeActivity", TapDigits(session, "2580"));
            }
        }

        /// <summary>
        /// Fingerprint sign-in is offered only after touchIdSwitch is turned on in settings; from
        /// then on both a log out and a restart end in the fingerprint dialog. A finger that is not
        /// recognised leaves the dialog open with a message, so a second try can still log in.
        /// </summary>
        [Fact]
        public void AFingerprintLogsInOnceTurnedOn()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!", "2580");
                OpenDrawer(session, "SETTINGS");
                session.Device.Check("touchIdSwitch", true);
                Assert.Contains("dialog \"Sign in with fingerprint\"", OpenDrawer(session, "LOGOUT"));
                Assert.StartsWith("HomeActivity", session.Device.Finger(true));

                Assert.Contains("dialog \"Sign in with fingerprint\"", session.Restart());
                Assert.Contains("Fingerprint not recognised", session.Device.Finger(false));
                Assert.StartsWith("HomeActivity", session.Device.Finger(true));
            }
        }

        /// <summary>
        /// Both links reach the password form through finger_print_layout on the PIN screen. Forgot
        /// PIN lets a new PIN (1470) replace 2580, while Change Login with the PIN offer declined
        /// ("negative") keeps 1470, which the final restart proves by accepting it.
        /// </summary>
        [Fact]
        public void ForgotPinAndChangeLoginLeadToThePasswordLoginAndHome()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!", "2580");
                session.Restart();
                Assert.Contains("TextView forgot_pin_text \"Forgot PIN\"", session.Device.Tap("finger_print_layout"));
                Assert.StartsWith("LoginActivity", session.Device.Tap("forgot_pin_text"));
                // LogIn sets 1470 here, and the keypad accepts that value at the end of the test.
                session.LogIn("dan", "Rimu2026!", "1470");

                session.Restart();
                session.Device.Tap("finger_print_layout");
                Assert.StartsWith("LoginActivity", session.Device.Tap("change_login_text"));
                session.Device.Type("username", "dan");
                session.Device.Type("password", "Rimu2026!");
                Assert.Contains("dialog \"Set up PIN\"", session.Device.Tap("login_button"));
                Assert.StartsWith("HomeActivity", session.Device.Dialog("negative"));
                session.Restart();
                Assert.StartsWith("HomeActivity", TapDigits(session, "1470"));
            }
        }

        /// <summary>
        /// The message only tells the user where to reset the password; its OK leaves no dialog on
        /// the login screen.
        /// </summary>
        [Fact]
        public void ForgotPasswordTellsWhereToResetIt()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                Assert.Contains("To reset your password, use the forgotten password option", session.Device.Tap("forgot_password_text"));
                Assert.DoesNotContain("dialog", session.Device.Dialog("OK"));
            }
        }

        [Fact]
        public void WhatIsMyPayExplainsTheApp()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                Assert.Contains("MyPay lets you view your payslips", session.Device.Tap("whatismypay_text"));
                Assert.DoesNotContain("dialog", session.Device.Dialog("OK"));
            }
        }

        /// <summary>
        /// The first SignIn for this user registers the device. On the next password login the
        /// registered device is the second factor, so no declaration or code screen comes between
        /// the login button and the PIN offer.
        /// </summary>
        [Fact]
        public void ARegisteredDeviceIsTheSecondFactorOnTheNextLogin()
        {
            using (var session = new AppSession())
            {
                session.SignIn("chloe", "Wattle2026!");
                Assert.StartsWith("LoginActivity", OpenDrawer(session, "LOGOUT"));
                session.Device.Type("username", "chloe");
                session.Device.Type("password", "Wattle2026!");
                var screen = session.Device.Tap("login_button");
                Assert.StartsWith("LoginActivity", screen);
                Assert.Contains("dialog \"Set up PIN\"", screen);
            }
        }

        /// <summary>
        /// Declining the mandatory two-factor declaration returns to the login form, where only the
        /// password is typed again. Cancel on the confirmation dialog keeps the declaration screen
        /// open, and only OK after a second accept goes on to the PIN offer.
        /// </summary>
        [Fact]
        public void TheDeclarationRegistersThisDeviceOnlyWhenConfirmed()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                session.Device.Type("username", "chloe");
                session.Device.Type("password", "Wattle2026!");
                Assert.Contains("Two-factor authentication is a mandatory requirement.", session.Device.Tap("login_button"));
                Assert.StartsWith("LoginActivity", session.Device.Tap("tv_decline"));

                session.Device.Type("password", "Wattle2026!");
                session.Device.Tap("login_button");
                Assert.Contains("dialog \"Enable Two-Factor Authentication\"", session.Device.Tap("tv_accept"));
                Assert.StartsWith("MfaDeclarationActivity", session.Device.Dialog("CANCEL"));
                session.Device.Tap("tv_accept");
                Assert.Contains("dialog \"Set up PIN\"", session.Device.Dialog("OK"));
                Assert.StartsWith("HomeActivity", session.Device.Dialog("negative"));
            }
        }

        [Fact]
        public void AWrongAuthenticatorCodeIsRefusedAndTheRightOneLogsIn()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                session.Device.Type("username", "ben");
                session.Device.Type("password", "Tui2026!");
                Assert.StartsWith("CodeAuthenticationActivity", session.Device.Tap("login_button"));
                var code = AppSession.Get("/standin/totp/ben");
                // Raises the first digit by one modulo 10 and keeps the rest, so the wrong code
                // has the same length as the right one and differs from it: "407213" becomes
                // "507213", and "907213" becomes "007213".
                var wrong = (char)('0' + (code[0] - '0' + 1) % 10) + code.Substring(1);
                Assert.Contains("The authentication code you provided is invalid. Please try again.", TapDigits(session, wrong));
                session.Device.Dialog("OK");
                // The rejected digits stay in the box after the message, so six backspaces remove
                // them before the right code is typed.
                for (var i = 0; i < 6; i++)
                {
                    session.Device.Tap("backspace_layout");
                }
                Assert.Contains("dialog \"Set up PIN\"", TapDigits(session, code));
                Assert.StartsWith("HomeActivity", session.Device.Dialog("negative"));
            }
        }

        /// <summary>
        /// Approved from the notifications list by a user with no PIN, then, with a PIN, from the
        /// push itself.
        /// </summary>
        [Fact]
        public void ThePushsApproveLetsTheWaitingWebLoginIn()
        {
            using (var session = new AppSession())
            {
                // This user has no PIN yet, so the first approval comes from the notifications
                // list and not from a push.
                session.SignIn("chloe", "Wattle2026!");
                var listed = (string)JObject.Parse(AppSession.Post("/standin/weblogin?username=chloe"))["OTP"];
                OpenDrawer(session, "NOTIFICATIONS");
                session.Device.Pick("listViewNotifications", 0);
                Assert.Contains("toast: Login request has been approved.", session.Device.Dialog("APPROVE"));
                Assert.Equal("Approved", (string)JObject.Parse(AppSession.Get("/standin/weblogin/" + listed))["Status"]);

                OpenDrawer(session, "LOGOUT");
                // Logging in again with a PIN and turning notifications on in settings registers
                // the device for pushes before the second web login is started.
                session.LogIn("chloe", "Wattle2026!", "9753");
                OpenDrawer(session, "SETTINGS");
                session.Device.Check("notificationSwitch", true);

                var webLogin = JObject.Parse(AppSession.Post("/standin/weblogin?username=chloe&browser=Firefox"));
                var otp = (string)webLogin["OTP"];
                // Exactly one push handle may be on the last push sent to this user, so a single
                // notification reaches this one device.
                Assert.Single(JArray.Parse(AppSession.Get("/standin/pushes?username=chloe")).Last["Handles"]);

                var screen = session.Device.Push(webLogin["Push"].ToObject<Dictionary<string, string>>());
                Assert.Contains("notification 14: Login request - A login to MyPay from Firefox is waiting for your approval. [APPROVE]", screen);
                session.Device.Tap("notification:APPROVE");
                Assert.Equal("Approved", (string)JObject.Parse(AppSession.Get("/standin/weblogin/" + otp))["Status"]);
            }
        }

        /// <summary>
        /// Tapped after the user left the app, the push opens its screen once the login, through
        /// the PIN and the authenticator code, is done.
        /// </summary>
        [Fact]
        public void ATappedPushOpensTheScreenItNames()
        {
            using (var session = new AppSession())
            {
                // This user has a PIN and an authenticator, so opening the app from a notification
                // passes through both screens before the named PAYSLIP page appears.
                session.SignIn("aroha", "Kowhai2026!", "2468");
                // A push addressed to another user shows no notification even while this one is
                // signed in.
                Assert.DoesNotContain("notification", session.Device.Push(Payslip("ben")));
                session.Device.Away();
                // After Away the push makes a notification, even though the target username is in
                // upper case.
                Assert.Contains("notification 0: Payslip - Your payslip is ready.", session.Device.Push(Payslip("AROHA")));
                Assert.StartsWith("LoginPinActivity", session.Device.Tap("notification"));
                Assert.StartsWith("CodeAuthenticationActivity", TapDigits(session, "2468"));
                Assert.StartsWith("HomeActivity \"PAYSLIP\"", TapDigits(session, AppSession.Get("/standin/totp/aroha")));

                // Pushes follow the user signed in now, not the one whose PIN the phone keeps.
                OpenDrawer(session, "LOGOUT");
                // After logging out, the PIN screen's change-login link is the way to sign in as
                // someone other than the user whose PIN the phone holds.
                session.Device.Tap("finger_print_layout");
                session.Device.Tap("change_login_text");
                session.LogIn("mia", "Banksia2026!");
                Assert.DoesNotContain("Your payslip is ready.", session.Device.Push(Payslip("aroha")));
                Assert.Contains("notification 0: Payslip - Your payslip is ready.", session.Device.Push(Payslip("mia")));
            }
        }

        /// <summary>
        /// Choosing "Set PIN now" opens the CHANGE PIN page on home. The PIN is typed twice: a
        /// confirmation that differs shows a mismatch message, after which both entries are typed
        /// again, and only a matching pair succeeds and makes the next start ask for the PIN.
        /// </summary>
        [Fact]
        public void APinIsSetUpAfterThePasswordLoginAndAsksForItAtTheNextStart()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                session.Device.Type("username", "dan");
                session.Device.Type("password", "Rimu2026!");
                session.Device.Tap("login_button");
                Assert.StartsWith("HomeActivity \"CHANGE PIN\"", session.Device.Dialog("Set PIN now"));
                EnterPin(session, "1234");
                Assert.Contains("The PINs do not match. Please try again.", EnterPin(session, "4321"));
                session.Device.Dialog("OK");
                EnterPin(session, "1234");
                Assert.Contains("PIN setup is successful", EnterPin(session, "1234"));
                Assert.StartsWith("HomeActivity \"PAY\"", session.Device.Dialog("OK"));
                Assert.StartsWith("LoginPinActivity", session.Restart());
            }
        }

        /// <summary>
        /// With a PIN kept on the phone, log out goes to the PIN screen, and a push for the user
        /// who has logged out no longer produces a notification.
        /// </summary>
        [Fact]
        public void LogOutEndsTheSessionAndItsPushes()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!", "2580");
                Assert.StartsWith("LoginPinActivity", OpenDrawer(session, "LOGOUT"));
                Assert.DoesNotContain("notification", session.Device.Push(Payslip("dan")));
            }
        }

        /// <summary>
        /// Without a PIN, leaving the app and coming back goes to the password form again rather
        /// than to home.
        /// </summary>
        [Fact]
        public void ComingBackToTheAppAsksForTheLoginAgain()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!");
                Assert.StartsWith("LoginActivity", session.Device.Away());
                session.LogIn("dan", "Rimu2026!");
            }
        }

        /// <summary>
        /// Both boxes are checked before anything is sent: empty username, then empty password,
        /// each with its own toast. A wrong password shows the server's message with no "Logging
        /// in..." progress left behind, and the form can then be used again.
        /// </summary>
        [Fact]
        public void ALoginWithAnEmptyBoxOrAWrongPasswordIsRefusedAndCanBeTriedAgain()
        {
            using (var session = new AppSession())
            {
                StartAtLogin(session);
                Assert.Contains("toast: Username is required", session.Device.Done("password"));
                session.Device.Type("username", "dan");
                Assert.Contains("toast: Password is required", session.Device.Tap("login_button"));
                session.Device.Type("password", "Rimu2025!");
                var screen = session.Device.Tap("login_button");
                Assert.Contains("message \"Invalid username or password.\"", screen);
                Assert.DoesNotContain("Logging in...", screen);
                session.Device.Dialog("OK");
                session.Device.Type("password", "Rimu2026!");
                Assert.Contains("dialog \"Set up PIN\"", session.Device.Tap("login_button"));
            }
        }

        /// <summary>
        /// A wrong PIN leaves its four digits in the box after the message; four backspaces clear
        /// them before the right PIN.
        /// </summary>
        [Fact]
        public void AWrongPinIsRefusedAndCanBeTypedAgain()
        {
            using (var session = new AppSession())
            {
                session.SignIn("dan", "Rimu2026!", "2580");
                session.Restart();
                Assert.Contains("message \"Invalid PIN. Please try again.\"", TapDigits(session, "0852"));
                session.Device.Dialog("OK");
                for (var i = 0; i < 4; i++)
                {
                    session.Device.Tap("backspace_layout");
                }
                Assert.StartsWith("HomeActivity", TapDigits(session, "2580"));
            }
        }

        /// <summary>
        /// A device code made from the token before the last one (the device's data restored from
        /// before a login) is a challenge the app answers with the current token; a code made from
        /// no token the server gave is refused.
        /// </summary>
        [Fact]
        public void AStaleDeviceCodeIsRetriedWithTheServersTokenAndAForeignOneRefused()
        {
            // The first sign-in registers the device, and its preferences file, including the
            // SsaToken element, is copied at that point. Logging out and in again replaces the
            // token, so writing the copy back puts a stale token on the phone, and the login after
            // the restart still has to succeed.
            using (var session = new AppSession())
            {
                session.SignIn("chloe", "Wattle2026!");
                var preferences = Path.Combine(session.DataFolder, "shared_prefs", "MyPayPreferences.xml");
                var registered = File.ReadAllText(preferences);
                OpenDrawer(session, "LOGOUT");
                session.LogIn("chloe", "Wattle2026!");

                File.WriteAllText(preferences, registered);
                session.Restart();
                session.LogIn("chloe", "Wattle2026!");

                // Only the text of the SsaToken element is replaced, up to the next '<'; with
                // every other preference kept, the server sees a token it never issued and refuses
                // the device.
                File.WriteAllText(preferences, Regex.Replace(registered, "<string name=\"SsaToken\">[^<]*", "<string name=\"SsaToken\">forged"));
                session.Restart();
                session.Device.Type("username", "chloe");
                session.Device.Type("password", "Wattle2026!");
                var screen = session.Device.Tap("login_button");
                Assert.Contains("This device could not be verified. Please register it again.", screen);
                Assert.DoesNotContain("HomeActivity", screen);
            }
        }

        /// <summary>
        /// Walks from a fresh start through both terms buttons to the login screen, the same path
        /// the terms test checks step by step.
        /// </summary>
        static void StartAtLogin(AppSession session)
        {
            session.Device.Start();
            session.Device.Tap("tv_accept");
            session.Device.Tap("btnAccept");
        }

        /// <summary>
        /// Taps one keypad key for each character and returns the screen after the last tap; with
        /// no digits it returns an empty string and taps nothing.
        /// </summary>
        static string TapDigits(AppSession session, string digits)
        {
            var screen = string.Empty;
            foreach (var digit in digits)
            {
                screen = session.Device.Tap("keypadBtn" + digit);
            }
            return screen;
        }

        /// <summary>
        /// Types the whole PIN into the box, taps Continue and returns the screen; the change-PIN
        /// page calls it once for the PIN and once for the confirmation.
        /// </summary>
        static string EnterPin(AppSession session, string pin)
        {
            session.Device.Type("pinEditText", pin);
            return session.Device.Tap("pinContinueButton");
        }

        /// <summary>Opens the drawer and picks the item of that title.</summary>
        static string OpenDrawer(AppSession session, string title)
        {
            // The drawer text lists each item as "[n] TextView \"title\"". The title is put into
            // the pattern as it stands, so it must contain no regex special characters, and n is
            // the row index that Pick expects.
            var drawer = session.Device.Menu("home");
            var row = Regex.Match(drawer, "\\[(\\d+)\\] TextView \"" + title + "\"");
            Assert.True(row.Success, title + " is not in the drawer");
            return session.Device.Pick("drawer_list", int.Parse(row.Groups[1].Value));
        }

        /// <summary>
        /// A payslip push payload in the form Device.Push takes; targetUsername decides which
        /// signed-in user the device shows it for.
        /// </summary>
        static Dictionary<string, string> Payslip(string username)
        {
            return new Dictionary<string, string>
            {
                { "targetUsername", username }, { "type", "Payslip" }, { "message", "Your payslip is ready." }, { "title", "Payslip" }, { "id", "7" }
            };
        }
    }
}
