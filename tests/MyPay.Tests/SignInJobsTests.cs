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
        [Fact]
        public void J1_TheTermsComeAgainUntilAcceptedThenTheLogin()
        {
            using (var s = new AppSession())
            {
                Assert.StartsWith("TermOfUseStartActivity", s.Device.Start());
                Assert.Contains("MyPayWebView webviewMyNotifications page", s.Device.Tap("tv_accept"));
                Assert.StartsWith("(no screen of the app", s.Device.Tap("tvBack"));
                Assert.StartsWith("TermOfUseStartActivity", s.Restart());
                s.Device.Tap("tv_accept");
                Assert.StartsWith("LoginActivity", s.Device.Tap("btnAccept"));
            }
        }

        [Fact]
        public void J2_TheKeyboardsDoneKeyLogsInWithThePasswordTyped()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                s.Device.Type("username", "dan");
                s.Device.Type("password", "Rimu2026!");
                var screen = s.Device.Done("password");
                Assert.StartsWith("LoginActivity", screen);
                Assert.Contains("dialog \"Set up PIN\"", screen);
                Assert.StartsWith("HomeActivity \"PAY\"", s.Device.Dialog("Cancel"));
            }
        }

        [Fact]
        public void J3_APinLogsIn()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!", "2580");
                Assert.StartsWith("LoginPinActivity", s.Restart());
                Assert.StartsWith("HomeActivity", TapDigits(s, "2580"));
            }
        }

        [Fact]
        public void J4_AFingerprintLogsInOnceTurnedOn()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!", "2580");
                OpenDrawer(s, "SETTINGS");
                s.Device.Check("touchIdSwitch", true);
                Assert.Contains("dialog \"Sign in with fingerprint\"", OpenDrawer(s, "LOGOUT"));
                Assert.StartsWith("HomeActivity", s.Device.Finger(true));

                Assert.Contains("dialog \"Sign in with fingerprint\"", s.Restart());
                Assert.Contains("Fingerprint not recognised", s.Device.Finger(false));
                Assert.StartsWith("HomeActivity", s.Device.Finger(true));
            }
        }

        [Fact]
        public void J5_ForgotPinAndChangeLoginLeadToThePasswordLoginAndHome()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!", "2580");
                s.Restart();
                Assert.Contains("TextView forgot_pin_text \"Forgot PIN\"", s.Device.Tap("finger_print_layout"));
                Assert.StartsWith("LoginActivity", s.Device.Tap("forgot_pin_text"));
                s.LogIn("dan", "Rimu2026!", "1470");

                s.Restart();
                s.Device.Tap("finger_print_layout");
                Assert.StartsWith("LoginActivity", s.Device.Tap("change_login_text"));
                s.Device.Type("username", "dan");
                s.Device.Type("password", "Rimu2026!");
                Assert.Contains("dialog \"Set up PIN\"", s.Device.Tap("login_button"));
                Assert.StartsWith("HomeActivity", s.Device.Dialog("negative"));
                s.Restart();
                Assert.StartsWith("HomeActivity", TapDigits(s, "1470"));
            }
        }

        [Fact]
        public void J6_ForgotPasswordTellsWhereToResetIt()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                Assert.Contains("To reset your password, use the forgotten password option", s.Device.Tap("forgot_password_text"));
                Assert.DoesNotContain("dialog", s.Device.Dialog("OK"));
            }
        }

        [Fact]
        public void J7_WhatIsMyPayExplainsTheApp()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                Assert.Contains("MyPay lets you view your payslips", s.Device.Tap("whatismypay_text"));
                Assert.DoesNotContain("dialog", s.Device.Dialog("OK"));
            }
        }

        [Fact]
        public void J8_ARegisteredDeviceIsTheSecondFactorOnTheNextLogin()
        {
            using (var s = new AppSession())
            {
                s.SignIn("chloe", "Wattle2026!");
                Assert.StartsWith("LoginActivity", OpenDrawer(s, "LOGOUT"));
                s.Device.Type("username", "chloe");
                s.Device.Type("password", "Wattle2026!");
                var screen = s.Device.Tap("login_button");
                Assert.StartsWith("LoginActivity", screen);
                Assert.Contains("dialog \"Set up PIN\"", screen);
            }
        }

        [Fact]
        public void J9_TheDeclarationRegistersThisDeviceOnlyWhenConfirmed()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                s.Device.Type("username", "chloe");
                s.Device.Type("password", "Wattle2026!");
                Assert.Contains("Two-factor authentication is a mandatory requirement.", s.Device.Tap("login_button"));
                Assert.StartsWith("LoginActivity", s.Device.Tap("tv_decline"));

                s.Device.Type("password", "Wattle2026!");
                s.Device.Tap("login_button");
                Assert.Contains("dialog \"Enable Two-Factor Authentication\"", s.Device.Tap("tv_accept"));
                Assert.StartsWith("MfaDeclarationActivity", s.Device.Dialog("CANCEL"));
                s.Device.Tap("tv_accept");
                Assert.Contains("dialog \"Set up PIN\"", s.Device.Dialog("OK"));
                Assert.StartsWith("HomeActivity", s.Device.Dialog("negative"));
            }
        }

        [Fact]
        public void J10_AWrongAuthenticatorCodeIsRefusedAndTheRightOneLogsIn()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                s.Device.Type("username", "ben");
                s.Device.Type("password", "Tui2026!");
                Assert.StartsWith("CodeAuthenticationActivity", s.Device.Tap("login_button"));
                var code = AppSession.Get("/standin/totp/ben");
                var wrong = (char)('0' + (code[0] - '0' + 1) % 10) + code.Substring(1);
                Assert.Contains("The authentication code you provided is invalid. Please try again.", TapDigits(s, wrong));
                s.Device.Dialog("OK");
                for (var i = 0; i < 6; i++)
                {
                    s.Device.Tap("backspace_layout");
                }
                Assert.Contains("dialog \"Set up PIN\"", TapDigits(s, code));
                Assert.StartsWith("HomeActivity", s.Device.Dialog("negative"));
            }
        }

        /// <summary>
        /// Approved from the notifications list by a user with no PIN, then, with a PIN, from the
        /// push itself.
        /// </summary>
        [Fact]
        public void J11_ThePushsApproveLetsTheWaitingWebLoginIn()
        {
            using (var s = new AppSession())
            {
                s.SignIn("chloe", "Wattle2026!");
                var listed = (string)JObject.Parse(AppSession.Post("/standin/weblogin?username=chloe"))["OTP"];
                OpenDrawer(s, "NOTIFICATIONS");
                s.Device.Pick("listViewNotifications", 0);
                Assert.Contains("toast: Login request has been approved.", s.Device.Dialog("APPROVE"));
                Assert.Equal("Approved", (string)JObject.Parse(AppSession.Get("/standin/weblogin/" + listed))["Status"]);

                OpenDrawer(s, "LOGOUT");
                s.LogIn("chloe", "Wattle2026!", "9753");
                OpenDrawer(s, "SETTINGS");
                s.Device.Check("notificationSwitch", true);

                var webLogin = JObject.Parse(AppSession.Post("/standin/weblogin?username=chloe&browser=Firefox"));
                var otp = (string)webLogin["OTP"];
                Assert.Single(JArray.Parse(AppSession.Get("/standin/pushes?username=chloe")).Last["Handles"]);

                var screen = s.Device.Push(webLogin["Push"].ToObject<Dictionary<string, string>>());
                Assert.Contains("notification 14: Login request - A login to MyPay from Firefox is waiting for your approval. [APPROVE]", screen);
                s.Device.Tap("notification:APPROVE");
                Assert.Equal("Approved", (string)JObject.Parse(AppSession.Get("/standin/weblogin/" + otp))["Status"]);
            }
        }

        /// <summary>
        /// Tapped after the user left the app, the push opens its screen once the login, through
        /// the PIN and the authenticator code, is done.
        /// </summary>
        [Fact]
        public void J12_ATappedPushOpensTheScreenItNames()
        {
            using (var s = new AppSession())
            {
                s.SignIn("aroha", "Kowhai2026!", "2468");
                Assert.DoesNotContain("notification", s.Device.Push(Payslip("ben")));
                s.Device.Away();
                Assert.Contains("notification 0: Payslip - Your payslip is ready.", s.Device.Push(Payslip("AROHA")));
                Assert.StartsWith("LoginPinActivity", s.Device.Tap("notification"));
                Assert.StartsWith("CodeAuthenticationActivity", TapDigits(s, "2468"));
                Assert.StartsWith("HomeActivity \"PAYSLIP\"", TapDigits(s, AppSession.Get("/standin/totp/aroha")));

                // Pushes follow the user signed in now, not the one whose PIN the phone keeps.
                OpenDrawer(s, "LOGOUT");
                s.Device.Tap("finger_print_layout");
                s.Device.Tap("change_login_text");
                s.LogIn("mia", "Banksia2026!");
                Assert.DoesNotContain("Your payslip is ready.", s.Device.Push(Payslip("aroha")));
                Assert.Contains("notification 0: Payslip - Your payslip is ready.", s.Device.Push(Payslip("mia")));
            }
        }

        [Fact]
        public void J13_APinIsSetUpAfterThePasswordLoginAndAsksForItAtTheNextStart()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                s.Device.Type("username", "dan");
                s.Device.Type("password", "Rimu2026!");
                s.Device.Tap("login_button");
                Assert.StartsWith("HomeActivity \"CHANGE PIN\"", s.Device.Dialog("Set PIN now"));
                EnterPin(s, "1234");
                Assert.Contains("The PINs do not match. Please try again.", EnterPin(s, "4321"));
                s.Device.Dialog("OK");
                EnterPin(s, "1234");
                Assert.Contains("PIN setup is successful", EnterPin(s, "1234"));
                Assert.StartsWith("HomeActivity \"PAY\"", s.Device.Dialog("OK"));
                Assert.StartsWith("LoginPinActivity", s.Restart());
            }
        }

        [Fact]
        public void J42_LogOutEndsTheSessionAndItsPushes()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!", "2580");
                Assert.StartsWith("LoginPinActivity", OpenDrawer(s, "LOGOUT"));
                Assert.DoesNotContain("notification", s.Device.Push(Payslip("dan")));
            }
        }

        [Fact]
        public void J43_ComingBackToTheAppAsksForTheLoginAgain()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!");
                Assert.StartsWith("LoginActivity", s.Device.Away());
                s.LogIn("dan", "Rimu2026!");
            }
        }

        [Fact]
        public void ALoginWithAnEmptyBoxOrAWrongPasswordIsRefusedAndCanBeTriedAgain()
        {
            using (var s = new AppSession())
            {
                StartAtLogin(s);
                Assert.Contains("toast: Username is required", s.Device.Done("password"));
                s.Device.Type("username", "dan");
                Assert.Contains("toast: Password is required", s.Device.Tap("login_button"));
                s.Device.Type("password", "Rimu2025!");
                var screen = s.Device.Tap("login_button");
                Assert.Contains("message \"Invalid username or password.\"", screen);
                Assert.DoesNotContain("Logging in...", screen);
                s.Device.Dialog("OK");
                s.Device.Type("password", "Rimu2026!");
                Assert.Contains("dialog \"Set up PIN\"", s.Device.Tap("login_button"));
            }
        }

        [Fact]
        public void AWrongPinIsRefusedAndCanBeTypedAgain()
        {
            using (var s = new AppSession())
            {
                s.SignIn("dan", "Rimu2026!", "2580");
                s.Restart();
                Assert.Contains("message \"Invalid PIN. Please try again.\"", TapDigits(s, "0852"));
                s.Device.Dialog("OK");
                for (var i = 0; i < 4; i++)
                {
                    s.Device.Tap("backspace_layout");
                }
                Assert.StartsWith("HomeActivity", TapDigits(s, "2580"));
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
            using (var s = new AppSession())
            {
                s.SignIn("chloe", "Wattle2026!");
                var preferences = Path.Combine(s.DataFolder, "shared_prefs", "MyPayPreferences.xml");
                var registered = File.ReadAllText(preferences);
                OpenDrawer(s, "LOGOUT");
                s.LogIn("chloe", "Wattle2026!");

                File.WriteAllText(preferences, registered);
                s.Restart();
                s.LogIn("chloe", "Wattle2026!");

                File.WriteAllText(preferences, Regex.Replace(registered, "<string name=\"SsaToken\">[^<]*", "<string name=\"SsaToken\">forged"));
                s.Restart();
                s.Device.Type("username", "chloe");
                s.Device.Type("password", "Wattle2026!");
                var screen = s.Device.Tap("login_button");
                Assert.Contains("This device could not be verified. Please register it again.", screen);
                Assert.DoesNotContain("HomeActivity", screen);
            }
        }

        static void StartAtLogin(AppSession s)
        {
            s.Device.Start();
            s.Device.Tap("tv_accept");
            s.Device.Tap("btnAccept");
        }

        static string TapDigits(AppSession s, string digits)
        {
            var screen = string.Empty;
            foreach (var digit in digits)
            {
                screen = s.Device.Tap("keypadBtn" + digit);
            }
            return screen;
        }

        static string EnterPin(AppSession s, string pin)
        {
            s.Device.Type("pinEditText", pin);
            return s.Device.Tap("pinContinueButton");
        }

        /// <summary>Opens the drawer and picks the item of that title.</summary>
        static string OpenDrawer(AppSession s, string title)
        {
            var drawer = s.Device.Menu("home");
            var row = Regex.Match(drawer, "\\[(\\d+)\\] TextView \"" + title + "\"");
            Assert.True(row.Success, title + " is not in the drawer");
            return s.Device.Pick("drawer_list", int.Parse(row.Groups[1].Value));
        }

        static Dictionary<string, string> Payslip(string username)
        {
            return new Dictionary<string, string>
            {
                { "targetUsername", username }, { "type", "Payslip" }, { "message", "Your payslip is ready." }, { "title", "Payslip" }, { "id", "7" }
            };
        }
    }
}
