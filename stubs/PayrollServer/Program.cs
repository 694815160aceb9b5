// Stand-in for the payroll web API the app calls. It serves every route of the app's API layer on
// the address given with --urls, from data held in memory and seeded from data.json beside it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace PayrollServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var dataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
            Api.Store = Store.Load(dataPath);

            app.Use(Api.Handle);
            app.UseRouting();

            AuthRoutes.Map(app);
            PayRoutes.Map(app);
            LeaveRoutes.Map(app);
            TimesheetRoutes.Map(app);
            ProfileRoutes.Map(app);

            // The stand-in's own route: puts the data back as data.json seeds it.
            app.MapPost("/standin/reset", () =>
            {
                Api.Store = Store.Load(dataPath);
                return Api.Text("Reset");
            });

            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Payroll server stand-in listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }
    }

    /// <summary>
    /// An error the app is to see: the status goes back with the message as its reason phrase.
    /// </summary>
    public class ApiException : Exception
    {
        public int Status { get; }

        public ApiException(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>
    /// What every route shares: the store, reading the request, writing the reply, and finding the
    /// signed-in employee from the session headers.
    /// </summary>
    public static class Api
    {
        private static readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);

        public static Store Store { get; set; }

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
        };

        /// <summary>
        /// Routes are served at the root and under any path prefix before "/app/v/", which then
        /// becomes part of the base address. One request runs at a time, and an ApiException
        /// becomes its status and reason phrase.
        /// </summary>
        public static async Task Handle(HttpContext ctx, RequestDelegate next)
        {
            var path = (ctx.Request.Path.Value ?? string.Empty).TrimEnd(' ');
            var index = path.IndexOf("/app/v/", StringComparison.OrdinalIgnoreCase);
            if (index > 0)
            {
                ctx.Request.PathBase = ctx.Request.PathBase.Add(new PathString(path.Substring(0, index)));
                path = path.Substring(index);
            }
            ctx.Request.Path = new PathString(path);

            // The authenticator code may wait for the next time step, so it does not hold the others up.
            var gated = !path.StartsWith("/standin/totp/", StringComparison.OrdinalIgnoreCase);
            if (gated)
            {
                await _gate.WaitAsync();
            }
            try
            {
                await next(ctx);
            }
            catch (ApiException e)
            {
                Fail(ctx, e.Status, e.Message);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Fail(ctx, 500, "Internal Error");
            }
            finally
            {
                if (gated)
                {
                    _gate.Release();
                }
            }
        }

        private static void Fail(HttpContext ctx, int status, string message)
        {
            if (ctx.Response.HasStarted)
            {
                return;
            }
            ctx.Response.Clear();
            ctx.Response.StatusCode = status;
            var phrase = new string(message.Select(c => c < 32 || c > 126 ? ' ' : c).ToArray());
            ctx.Features.Get<IHttpResponseFeature>().ReasonPhrase = phrase;
        }

        public static ApiException Error(int status, string message)
        {
            return new ApiException(status, message);
        }

        public static IResult Json(object value)
        {
            return Results.Text(JsonConvert.SerializeObject(value, Settings), "application/json; charset=utf-8");
        }

        public static IResult Text(string value)
        {
            return Results.Text(value ?? string.Empty, "text/plain; charset=utf-8");
        }

        public static string Header(HttpContext ctx, string name)
        {
            var values = ctx.Request.Headers[name];
            return values.Count == 0 ? null : values.ToString();
        }

        public static string Query(HttpContext ctx, string name)
        {
            var values = ctx.Request.Query[name];
            return values.Count == 0 ? null : values.ToString();
        }

        public static int QueryInt(HttpContext ctx, string name)
        {
            var value = Query(ctx, name);
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            if (!int.TryParse(value, out var number))
            {
                throw Error(400, "The value of " + name + " is not a number.");
            }
            return number;
        }

        public static DateTime? QueryDate(HttpContext ctx, string name)
        {
            var value = Query(ctx, name);
            return string.IsNullOrEmpty(value) ? (DateTime?)null : ParseDate(value);
        }

        /// <summary>
        /// Reads the dates the app puts in paths and queries: day first (dd-MM-yyyy, d/M/yyyy,
        /// dd-M-yyyy) or year first (yyyy-MM-dd), with '-', '/', '.' or ' ' between the parts.
        /// </summary>
        public static DateTime ParseDate(string value)
        {
            var parts = value.Trim().Split('-', '/', '.', ' ');
            if (parts.Length == 3 && parts.All(p => p.Length > 0 && p.All(char.IsDigit)))
            {
                var yearFirst = parts[0].Length == 4;
                var year = int.Parse(yearFirst ? parts[0] : parts[2], CultureInfo.InvariantCulture);
                var month = int.Parse(parts[1], CultureInfo.InvariantCulture);
                var day = int.Parse(yearFirst ? parts[2] : parts[0], CultureInfo.InvariantCulture);
                if (year > 0 && month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(year, month))
                {
                    return new DateTime(year, month, day);
                }
            }
            throw Error(400, "The date " + value + " is not valid.");
        }

        /// <summary>
        /// The JSON in the form field ApiData, or the default when there is none: the app sends ""
        /// for an empty body.
        /// </summary>
        public static async Task<T> Body<T>(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType)
            {
                return default(T);
            }
            var form = await ctx.Request.ReadFormAsync();
            string data = form["ApiData"];
            if (string.IsNullOrWhiteSpace(data) || data == "\"\"")
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(data, Settings);
            }
            catch (JsonException)
            {
                throw Error(400, "The request data could not be read.");
            }
        }

        public static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The session of x-api-token, checked against x-username and, where the employee must use
        /// two-factor authentication and needMfa is set, against x-mfa-token.
        /// </summary>
        public static Session Session(HttpContext ctx, bool needMfa = true)
        {
            var token = Header(ctx, "x-api-token");
            var session = string.IsNullOrEmpty(token) ? null : Store.Sessions.FirstOrDefault(s => s.Token == token);
            if (session != null && session.LastUsed < DateTime.Now.AddMinutes(-Store.SessionMinutes))
            {
                Store.Sessions.Remove(session);
                session = null;
            }
            if (session == null)
            {
                throw Error(401, "Session expired. Please log in again.");
            }
            var employee = Store.Employee(session.EmployeeId);
            var username = Header(ctx, "x-username");
            if (username != null && !Store.SameUser(username, employee.Username))
            {
                throw Error(401, "Session expired. Please log in again.");
            }
            if (needMfa && employee.Requires2FA && (session.MfaToken == null || Header(ctx, "x-mfa-token") != session.MfaToken))
            {
                throw Error(401, "Two-factor authentication is required.");
            }
            session.LastUsed = DateTime.Now;
            return session;
        }

        public static Employee Caller(HttpContext ctx, bool needMfa = true)
        {
            return Store.Employee(Session(ctx, needMfa).EmployeeId);
        }
    }
}
