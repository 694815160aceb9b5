// Stand-in for the payroll web API: environment lookup, sign-in (password, PIN, touch ID token),
// credentials, logout and two-factor authentication (registered device, authenticator code,
// web sign-in approval), with the stand-in's own routes for what happens outside the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MyPay.Common.Model.MFA;
using MyPay.Common.Model.PushNotification;

namespace PayrollServer
{
    public static class AuthRoutes
    {
        private const int MaxPinAttempts = 5;

        public static void Map(WebApplication app)
        {
            app.MapGet("/app/v/1/environment.json", (HttpContext ctx) =>
                Api.Text(ctx.Request.Scheme + "://" + ctx.Request.Host + ctx.Request.PathBase));

            app.MapPost("/app/v/1/login.json", (HttpContext ctx) => Login(ctx));

            app.MapPost("/app/v/1/touchid", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                employee.TouchIdToken = Api.Query(ctx, "enable") == "true" ? Api.NewToken() : null;
                return Api.Text(employee.TouchIdToken);
            });

            app.MapPost("/app/v/1/changepassword.json", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var oldPassword = Api.Header(ctx, "x-oldpassword");
                var newPassword = Api.Header(ctx, "x-newpassword") ?? string.Empty;
                if (oldPassword != employee.Password)
                {
                    throw Api.Error(401, "The old password is incorrect.");
                }
                if (newPassword == oldPassword)
                {
                    throw Api.Error(400, "The new password must differ from the old password.");
                }
                if (newPassword.Length < 8 || !newPassword.Any(char.IsLetter) || !newPassword.Any(char.IsDigit))
                {
                    throw Api.Error(400, "The new password must be at least 8 characters long and contain a letter and a number.");
                }
                employee.Password = newPassword;
                return Api.Text("Password changed");
            });

            app.MapPost("/app/v/1/changepin.json", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                var pin = Api.Header(ctx, "x-pin") ?? string.Empty;
                if (Api.Header(ctx, "x-password") != employee.Password)
                {
                    throw Api.Error(401, "The password is incorrect.");
                }
                if (pin.Length != 4 || !pin.All(char.IsDigit))
                {
                    throw Api.Error(400, "The PIN must be 4 digits.");
                }
                employee.Pin = pin;
                employee.FailedPinAttempts = 0;
                return Api.Text("PIN changed");
            });

            app.MapPost("/app/v/1/logout.json", (HttpContext ctx) =>
            {
                var token = Api.Header(ctx, "x-api-token");
                Api.Store.Sessions.RemoveAll(s => s.Token == token);
                return Api.Text("Logged out");
            });

            app.MapGet("/app/v/1/mfa/setup", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx, false);
                CheckUsername(employee, Api.Query(ctx, "username"));
                var hasAuthenticator = employee.AuthenticatorSecret != null;
                return Api.Json(new AuthSetup
                {
                    Requires2FA = employee.Requires2FA,
                    HasRegisteredDevice = employee.Device != null,
                    IsSetupRequired = employee.Requires2FA && employee.Device == null && !hasAuthenticator,
                    IsFirstSetup = employee.Device == null && !hasAuthenticator,
                    HasSetupSecurityQuestions = false,
                    HasSetupAuthenticator = hasAuthenticator,
                    IsEmployee = true
                });
            });

            app.MapPost("/app/v/1/mfa/registerdevice", async (HttpContext ctx) =>
            {
                var session = Api.Session(ctx, false);
                var employee = Api.Store.Employee(session.EmployeeId);
                var auth = await Api.Body<Auth>(ctx) ?? new Auth();
                if (employee.Requires2FA && session.MfaToken == null && (employee.Device != null || employee.AuthenticatorSecret != null))
                {
                    throw Api.Error(403, "Two-factor authentication is required before registering a device.");
                }
                CheckUsername(employee, auth.UserCode);
                if (string.IsNullOrEmpty(auth.DeviceId) || auth.DeviceCode != Auth.GetDeviceCode(auth.DeviceId, string.Empty))
                {
                    throw Api.Error(400, "The device code is not valid.");
                }
                employee.Device = new RegisteredDevice
                {
                    DeviceId = auth.DeviceId,
                    DeviceModel = auth.DeviceModel,
                    OperatingSystem = auth.OperatingSystem,
                    SecureAuthId = Guid.NewGuid(),
                    Registered = DateTime.UtcNow,
                    Token = Api.NewToken()
                };
                session.MfaToken = session.MfaToken ?? Api.NewToken();
                return Api.Json(new MfaResponse { Result = true, Token = employee.Device.Token, MfaToken = session.MfaToken });
            });

            app.MapPost("/app/v/1/mfa/auth", async (HttpContext ctx) =>
            {
                var session = Api.Session(ctx, false);
                var employee = Api.Store.Employee(session.EmployeeId);
                var auth = await Api.Body<Auth>(ctx) ?? new Auth();
                CheckUsername(employee, auth.UserCode);
                if (!CheckDevice(employee, auth.DeviceId, auth.DeviceCode))
                {
                    return Api.Json(new MfaResponse { Result = false, Token = employee.Device.Token });
                }
                session.MfaToken = Api.NewToken();
                return Api.Json(new MfaResponse { Result = true, Token = RotateDevice(employee), MfaToken = session.MfaToken });
            });

            app.MapPost("/app/v/1/mfa/authoffline", async (HttpContext ctx) =>
            {
                var session = Api.Session(ctx, false);
                var employee = Api.Store.Employee(session.EmployeeId);
                var code = await Api.Body<AuthOfflineCode>(ctx) ?? new AuthOfflineCode();
                CheckUsername(employee, code.UserName);
                if (!CheckCode(employee, code.TimeBasedToken))
                {
                    return Api.Json(new MfaResponse { Result = false });
                }
                session.MfaToken = Api.NewToken();
                return Api.Json(new MfaResponse { Result = true, MfaToken = session.MfaToken });
            });

            // Reached from a push while the app may be signed out: the device code is the credential.
            app.MapPost("/app/v/1/mfa/approveauth", async (HttpContext ctx) =>
            {
                var request = await Api.Body<MfaRequest>(ctx) ?? new MfaRequest();
                var employee = Api.Store.FindUser(request.UserCode ?? request.Username) ?? throw Api.Error(404, "The user was not found.");
                if (!CheckDevice(employee, request.DeviceId, request.DeviceCode))
                {
                    return Api.Json(new MfaResponse { Result = false, Token = employee.Device.Token });
                }
                var login = PendingLogins(employee).FirstOrDefault(w => w.OTP == request.OTP)
                    ?? throw Api.Error(404, "The login request was not found or has expired.");
                login.Status = "Approved";
                login.Approved = DateTime.Now;
                return Api.Json(new MfaResponse { Result = true, OTP = login.OTP, Token = RotateDevice(employee) });
            });

            app.MapGet("/app/v/1/mfa/authdevices", (HttpContext ctx) =>
            {
                var employee = Api.Caller(ctx);
                CheckUsername(employee, Api.Query(ctx, "username"));
                var device = employee.Device;
                return Api.Json(device == null ? null : new AuthDevicesResponse
                {
                    DeviceModel = device.DeviceModel,
                    OperatingSystem = device.OperatingSystem,
                    SecureAuthId = device.SecureAuthId,
                    RegisteredDateUnixTimeStamp = new DateTimeOffset(device.Registered).ToUnixTimeMilliseconds()
                });
            });

            app.MapPut("/app/v/1/mfa/user/{username}/deregisterdevice/{deviceId}", (HttpContext ctx, string username, string deviceId) =>
            {
                var employee = Api.Caller(ctx);
                CheckUsername(employee, username);
                if (employee.Device == null || !Guid.TryParse(deviceId, out var id) || employee.Device.SecureAuthId != id)
                {
                    throw Api.Error(404, "The device was not found.");
                }
                employee.Device = null;
                return Api.Text("Device deregistered");
            });

            // The stand-in's own routes. A code the authenticator app would show, which the server
            // has not taken yet: when every code it accepts now is used, it waits for the next one.
            app.MapGet("/standin/totp/{username}", async (string username) =>
            {
                var employee = Api.Store.FindUser(username) ?? throw Api.Error(404, "The user was not found.");
                if (employee.AuthenticatorSecret == null)
                {
                    throw Api.Error(404, "The user has no authenticator.");
                }
                while (employee.LastTotpStep > CurrentStep())
                {
                    await Task.Delay(1000);
                }
                return Api.Text(Totp(employee.AuthenticatorSecret, Math.Max(CurrentStep(), employee.LastTotpStep + 1)));
            });

            // A sign-in on the web that waits for approval from the phone: it is recorded, and the
            // push the phone would get is kept in the outbox and returned.
            app.MapPost("/standin/weblogin", (HttpContext ctx) =>
            {
                var employee = Api.Store.FindUser(Api.Query(ctx, "username")) ?? throw Api.Error(404, "The user was not found.");
                var login = new WebLogin
                {
                    OTP = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"),
                    Username = employee.Username,
                    Browser = Api.Query(ctx, "browser") ?? "a web browser",
                    Status = "Pending",
                    Requested = DateTime.Now
                };
                Api.Store.WebLogins.Add(login);
                var data = new Dictionary<string, object> { { "OTP", login.OTP }, { "Browser", login.Browser } };
                Api.Store.Notify(employee, PushNotificationType.TwoFactorAuthenticationRequest, "Login request",
                    "A login to MyPay from " + login.Browser + " is waiting for your approval.", 0, data);
                return Api.Json(new { login.OTP, login.Username, login.Browser, login.Status, Push = Api.Store.Pushes.Last().Data });
            });

            app.MapGet("/standin/weblogin/{otp}", (string otp) =>
            {
                var login = Api.Store.WebLogins.LastOrDefault(w => w.OTP == otp) ?? throw Api.Error(404, "The login request was not found.");
                if (login.Status == "Pending" && login.Requested < DateTime.Now.AddMinutes(-5))
                {
                    login.Status = "Expired";
                }
                return Api.Json(login);
            });

            app.MapGet("/standin/pushes", (HttpContext ctx) =>
            {
                var username = Api.Query(ctx, "username");
                return Api.Json(Api.Store.Pushes.Where(p => username == null || Store.SameUser(p.Username, username)));
            });

            app.MapGet("/standin/outbox", () => Api.Json(Api.Store.Outbox));
        }

        private static IResult Login(HttpContext ctx)
        {
            var employee = Api.Store.FindUser(Api.Header(ctx, "x-username"));
            var password = Api.Header(ctx, "x-password");
            var pin = Api.Header(ctx, "x-pin");
            var touchIdToken = Api.Header(ctx, "x-touchid-token");
            if (password != null)
            {
                if (employee == null || employee.Password != password)
                {
                    throw Api.Error(401, "Invalid username or password.");
                }
                employee.FailedPinAttempts = 0;
            }
            else if (pin != null)
            {
                if (employee == null || employee.Pin == null)
                {
                    throw Api.Error(401, "No PIN is set up for this user. Please log in with your password.");
                }
                if (employee.FailedPinAttempts >= MaxPinAttempts)
                {
                    throw Api.Error(401, "You have exceeded the maximum number of PIN attempts");
                }
                if (employee.Pin != pin)
                {
                    employee.FailedPinAttempts++;
                    throw Api.Error(401, employee.FailedPinAttempts >= MaxPinAttempts ? "You have exceeded the maximum number of PIN attempts" : "Invalid PIN. Please try again.");
                }
                employee.FailedPinAttempts = 0;
            }
            else if (touchIdToken != null)
            {
                if (employee == null || string.IsNullOrEmpty(employee.TouchIdToken) || employee.TouchIdToken != touchIdToken)
                {
                    throw Api.Error(401, "Fingerprint login is not set up for this user. Please log in with your PIN.");
                }
            }
            else
            {
                throw Api.Error(400, "A password, PIN or fingerprint is required to log in.");
            }
            if (employee.Terminated)
            {
                throw Api.Error(403, "This account is no longer active.");
            }
            var session = new Session { Token = Api.NewToken(), EmployeeId = employee.EmployeeId, LastUsed = DateTime.Now };
            Api.Store.Sessions.Add(session);
            return Api.Text(session.Token);
        }

        private static void CheckUsername(Employee employee, string username)
        {
            if (!Store.SameUser(employee.Username, username))
            {
                throw Api.Error(403, "Access denied. The user does not match the session.");
            }
        }

        /// <summary>
        /// True when the device code is made from the device's current token. A code made from the
        /// token it held before the last rotation gives false, a challenge to retry with the
        /// current one; anything else fails.
        /// </summary>
        private static bool CheckDevice(Employee employee, string deviceId, string deviceCode)
        {
            var device = employee.Device;
            if (device == null || device.DeviceId != deviceId)
            {
                throw Api.Error(401, "This device is not registered for two-factor authentication.");
            }
            if (deviceCode == Auth.GetDeviceCode(deviceId, device.Token))
            {
                return true;
            }
            if (device.PreviousToken != null && deviceCode == Auth.GetDeviceCode(deviceId, device.PreviousToken))
            {
                return false;
            }
            throw Api.Error(401, "This device could not be verified. Please register it again.");
        }

        private static string RotateDevice(Employee employee)
        {
            employee.Device.PreviousToken = employee.Device.Token;
            employee.Device.Token = Api.NewToken();
            return employee.Device.Token;
        }

        private static IEnumerable<WebLogin> PendingLogins(Employee employee)
        {
            return Api.Store.WebLogins.Where(w => w.Username == employee.Username && w.Status == "Pending" && w.Requested >= DateTime.Now.AddMinutes(-5));
        }

        private static long CurrentStep()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
        }

        /// <summary>
        /// An authenticator code (RFC 6238: HMAC-SHA1, 30 second steps, 6 digits) is taken once,
        /// from the step before, the current step or the step after.
        /// </summary>
        private static bool CheckCode(Employee employee, string code)
        {
            if (employee.AuthenticatorSecret == null || code == null)
            {
                return false;
            }
            var now = CurrentStep();
            for (var step = now - 1; step <= now + 1; step++)
            {
                if (step > employee.LastTotpStep && Totp(employee.AuthenticatorSecret, step) == code.Trim())
                {
                    employee.LastTotpStep = step;
                    return true;
                }
            }
            return false;
        }

        private static string Totp(string base32Secret, long step)
        {
            var message = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(message);
            }
            var hash = HMACSHA1.HashData(Base32(base32Secret), message);
            var offset = hash[hash.Length - 1] & 0x0f;
            var binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            return (binary % 1000000).ToString("D6");
        }

        private static byte[] Base32(string text)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var bytes = new List<byte>();
            int buffer = 0, bits = 0;
            foreach (var c in text.ToUpperInvariant().Where(c => c != '=' && c != ' '))
            {
                buffer = (buffer << 5) | alphabet.IndexOf(c);
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    bytes.Add((byte)(buffer >> bits));
                    buffer &= (1 << bits) - 1;
                }
            }
            return bytes.ToArray();
        }
    }
}
