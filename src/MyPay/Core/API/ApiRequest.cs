/*
 * Sends authenticated HTTP requests to the payroll service and turns the replies into typed
 * results delivered through callbacks or tasks. All state is static and shared. AddHeaders
 * attaches Username, Token, MfaToken and AppType, when set, as x- headers to every WebClient
 * request, and BaseUrl is put in front of relative addresses. The public GetAsync, PostAsync,
 * PutAsync and DeleteAsync first consult the IsReachable delegate and then start an event-based
 * WebClient call. TaskCompleted turns that call's completion event into a Task, and ProcessTask
 * routes faults to the error handler and results to the callback. Image upload and download use
 * HttpClient with multipart content instead of WebClient.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Net.Http;

using MyPay.Core.API.SmartTimesheet;
using MyPay.Core.API;
using System.Net.Http.Headers;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using Newtonsoft.Json;

namespace MyPay.Core.API
{
    public static class ApiRequest
    {
        /// <summary>
        /// Backing field for Username. The setter trims the value, so assigning null throws there
        /// rather than later.
        /// </summary>
        private static string _username;

        /// <summary>
        /// MyPay is the only member, and it is the only value the private PostAsync accepts.
        /// </summary>
        public enum ApiType { MyPay }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public static string Token { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public static string Username
        {
            get { return _username; }
            set { _username = value.Trim(); }
        }

        /// <summary>
        /// Gets or sets the mfa token.
        /// </summary>
        /// <value>The mfa token.</value>
        public static string MfaToken { get; set; }

        /// <summary>
        /// Gets or sets the type of the app.
        /// </summary>
        /// <value>The type of the app.</value>
        public static string AppType { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
        public static bool IsLoggedIn
        {
            // A token that is empty or only whitespace counts as logged out.
            get { return !string.IsNullOrWhiteSpace(Token); }
        }

        /// <summary>
        /// Cached base address, null until BaseUrl is first read or assigned. Addresses are joined
        /// to it by plain concatenation, so relative paths must begin with a slash, as in
        /// Authorize's /app/v/1/login.json.
        /// </summary>
        private static string BaseUrlValue { get; set; }

        /// <summary>
        /// Gets the base URL.
        /// </summary>
        /// <value>The base URL.</value>
        public static string BaseUrl
        {
            // Falls back on first read to the BaseUrl app setting, and to the default host where
            // there is none. Setting BaseUrl to null brings the fallback back the next time it is read.
            get { return BaseUrlValue ?? (BaseUrlValue = ConfigurationManager.AppSettings?["BaseUrl"] ?? "https://payroll.example/Api"); }
            set { BaseUrlValue = value; }
        }

        /// <summary>
        /// Gets the is reachable.
        /// </summary>
        /// <value>The is reachable.</value>
        public static Func<Func<Exception, string, bool>, bool> IsReachable { get; set; }

        /// <summary>
        /// Takes an absolute address; the public overloads prepend BaseUrl before calling it. The
        /// returned task is settled by TaskCompleted when DownloadStringCompleted fires.
        /// </summary>
        private static Task<T> GetAsync<T>(string address)
        {
            var tcs = new TaskCompletionSource<T>();

            var client = new WebClient();
            AddHeaders(client);

            // The handler is attached before the download starts so that the completion event
            // cannot be missed.
            client.DownloadStringCompleted += (sender, args) => TaskCompleted<T>(tcs, args);

            var uri = new Uri(address);
            client.DownloadStringAsync(uri);
            return tcs.Task;
        }

        /// <summary>
        /// Blocks the calling thread and does not consult IsReachable. The callback runs inside the
        /// try, so an exception thrown by the callback is also passed to errorHandler with the
        /// connection message.
        /// </summary>
        public static void GetSync(string address, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            try
            {
                var client = new WebClient();
                AddHeaders(client);

                var uri = new Uri(BaseUrl + address);
                var result = client.DownloadString(uri);
                callback(result);
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }
        }

        /// <summary>
        /// Keys are lowercase extensions without the leading dot. The dictionary uses the default
        /// comparer, so lookups are case sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> MIMETypesDictionary = new Dictionary<string, string>
        {
            {"bmp", "image/bmp"},
            {"cgm", "image/cgm"},
            {"class", "application/octet-stream"},
            {"djv", "image/vnd.djvu"},
            {"djvu", "image/vnd.djvu"},
            {"gif", "image/gif"},
            {"ico", "image/x-icon"},
            {"ief", "image/ief"},
            {"jp2", "image/jp2"},
            {"jpe", "image/jpeg"},
            {"jpeg", "image/jpeg"},
            {"jpg", "image/jpeg"},
            {"mac", "image/x-macpaint"},
            {"pgm", "image/x-portable-graymap"},
            {"pic", "image/pict"},
            {"pict", "image/pict"},
            {"png", "image/png"},
            {"pnm", "image/x-portable-anymap"},
            {"pnt", "image/x-macpaint"},
            {"pntg", "image/x-macpaint"},
            {"ppm", "image/x-portable-pixmap"},
            {"qti", "image/x-quicktime"},
            {"qtif", "image/x-quicktime"},
            {"ras", "image/x-cmu-raster"},
            {"rgb", "image/x-rgb"},
            {"svg", "image/svg+xml"},
            {"tif", "image/tiff"},
            {"tiff", "image/tiff"},
            {"wbmp", "image/vnd.wap.wbmp"},
            {"xbm", "image/x-xbitmap"},
            {"xpm", "image/x-xpixmap"},
            {"xwd", "image/x-xwindowdump"},
        };

        public static string GetMIMEType(string extension)
        {
            // Drops the first character, which is the dot in FileInfo.Extension. For example,
            // ".png" becomes "png" and maps to image/png, while ".PNG" or an empty string falls
            // back to application/octet-stream. A null argument throws at Length.
            if (extension.Length > 0 && MIMETypesDictionary.ContainsKey(extension.Remove(0, 1)))
            {
                return MIMETypesDictionary[extension.Remove(0, 1)];
            }
            else
            {
                return "application/octet-stream";
            }
        }

        /// <summary>
        /// Reads the whole file into memory, then posts a multipart body: an optional ApiData part
        /// followed by a part named "file" that carries the file name and a Content-Type from
        /// GetMIMEType. The headers are set directly rather than through AddHeaders, so x-app-type
        /// and extra headers are not sent.
        /// </summary>
        public static Task<System.Net.Http.HttpResponseMessage> UploadImageFile(string urlPath, FileInfo fileInfo, StringContent apiData)
        {
            var fileBytes = Platforms.GetDataFromFile(fileInfo.FullName);
            var content = new MultipartFormDataContent("----WebKitFormBoundary4nXBE1IaqDN08tNK");

            if (apiData != null)
                content.Add(apiData, "ApiData");

            var fileContent = new ByteArrayContent(fileBytes);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(GetMIMEType(fileInfo.Extension));

            content.Add(fileContent, "file", fileInfo.Name);

            var client = new System.Net.Http.HttpClient();

            client.DefaultRequestHeaders.Add("x-username", Username);
            client.DefaultRequestHeaders.Add("x-api-token", Token);
            client.DefaultRequestHeaders.Add("x-mfa-token", MfaToken);

            var task = client.PostAsync(ApiRequest.BaseUrl + urlPath, content);
            // The reply is read in full before the task ends, so the client is disposed then.
            task.ContinueWith(t => client.Dispose());
            return task;
        }

        /// <summary>
        /// Posts the document id as ApiData wrapped in brackets, so 42 is sent as "[42]". The catch
        /// only sees exceptions raised while the request is being built; network failures fault the
        /// returned task instead. After errorHandler has run, the method returns null.
        /// </summary>
        public static Task<System.Net.Http.HttpResponseMessage> DownloadImageFile(string url, int documentId, Func<Exception, string, bool> errorHandler)
        {
            try
            {
                var content = new MultipartFormDataContent("----WebKitFormBoundary4nXBE1IaqDN08tNK");

                var apiDataContent = new StringContent(string.Format("[{0}]", documentId));
                content.Add(apiDataContent, "ApiData");

                var client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("x-username", Username);
                client.DefaultRequestHeaders.Add("x-api-token", Token);
                client.DefaultRequestHeaders.Add("x-mfa-token", MfaToken);

                var task = client.PostAsync(ApiRequest.BaseUrl + url, content);
                task.ContinueWith(t => client.Dispose());
                return task;
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
                return null;
            }
        }

        /// <summary>
        /// The callback receives the deserialized T on the caller's synchronization context.
        /// IsReachable must be assigned first; if it is unset, invoking it throws and the catch
        /// reports the exception. When IsReachable returns false the call ends here, and any
        /// reporting is left to the delegate, which is handed errorHandler.
        /// </summary>
        public static void GetAsync<T>(string address, Action<T> callback, Func<Exception, string, bool> errorHandler, ApiType apiType = ApiType.MyPay)
        {
            try
            {
                if (IsReachable(errorHandler))
                {
                    ProcessTask(GetAsync<T>(BaseUrl + address), callback, errorHandler);
                }
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }
        }

        /// <summary>
        /// Returns the pending task to callers that compose tasks themselves, for example through
        /// ProcessTasks. It returns null when IsReachable returns false or throws, so callers must
        /// check for null before waiting on the task.
        /// </summary>
        public static Task<T> GetAsync<T>(string address, Func<Exception, string, bool> errorHandler, ApiType apiType = ApiType.MyPay)
        {
            try
            {
                if (IsReachable(errorHandler))
                {
                    return GetAsync<T>(BaseUrl + address);
                }
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }

            return null;
        }

        /// <summary>
        /// The payload travels url-encoded as the single form field "ApiData". Any ApiType other
        /// than MyPay throws after the client is built.
        /// </summary>
        private static Task<T> PostAsync<T>(string url, string formData, ApiType apiType, IDictionary<string, string> headers = null)
        {
            var tcs = new TaskCompletionSource<T>();

            var client = new WebClient();
            AddHeaders(client, headers);
            var uri = new Uri(url);

            if (apiType.Equals(ApiType.MyPay))
            {
                client.UploadValuesCompleted +=
                    (sender, args) => TaskCompleted<T>(tcs, args);
                var values = new NameValueCollection();
                values.Add("ApiData", formData);
                // UploadValuesAsync sends the collection as application/x-www-form-urlencoded, so
                // the whole JSON payload arrives escaped inside the one field.
                client.UploadValuesAsync(uri, "POST", values);
            }
            else
            {
                throw new NotImplementedException();
            }

            // Logs the absolute URL after the request has started, not after it finishes.
            Console.WriteLine(uri.AbsoluteUri);
            return tcs.Task;
        }

        /// <summary>
        /// Unlike DeleteAsync and PostAsync, this method prepends BaseUrl itself, so the public
        /// PutAsync passes its address through unchanged. The PUT carries an empty string body.
        /// </summary>
        private static Task<T> PutAsync<T>(string url, IDictionary<string, string> headers = null)
        {
            var tcs = new TaskCompletionSource<T>();

            var client = new WebClient();
            AddHeaders(client, headers);

            client.UploadStringCompleted += (sender, args) => TaskCompleted<T>(tcs, args);

            var uri = new Uri(BaseUrl + url);
            client.UploadStringAsync(uri, "PUT", string.Empty);
            Console.WriteLine(uri.AbsoluteUri);
            return tcs.Task;
        }

        /// <summary>
        /// Expects an absolute URL, which the public DeleteAsync builds by prepending BaseUrl. The
        /// DELETE carries an empty string body.
        /// </summary>
        private static Task<T> DeleteAsync<T>(string url, IDictionary<string, string> headers = null)
        {
            var tcs = new TaskCompletionSource<T>();

            var client = new WebClient();
            AddHeaders(client, headers);

            client.UploadStringCompleted += (sender, args) => TaskCompleted<T>(tcs, args);

            var uri = new Uri(url);
            client.UploadStringAsync(uri, "DELETE", string.Empty);
            Console.WriteLine(uri.AbsoluteUri);
            return tcs.Task;
        }

        public static void PutAsync<T>(string address, Action<T> callback, Func<Exception, string, bool> errorHandler, IDictionary<string, string> headers = null)
        {
            try
            {
                if (IsReachable(errorHandler))
                {
                    ProcessTask(PutAsync<T>(address, headers), callback, errorHandler);
                }
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }
        }

        public static void DeleteAsync<T>(string address, Action<T> callback, Func<Exception, string, bool> errorHandler, IDictionary<string, string> headers = null, ApiType apiType = ApiType.MyPay)
        {
            try
            {
                if (IsReachable(errorHandler))
                {
                    ProcessTask(DeleteAsync<T>(BaseUrl + address, headers), callback, errorHandler);
                }
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }
        }

        /// <summary>
        /// The payload is serialized before the request is built. A serialization error is
        /// therefore caught here and reported with the same connection message as a network
        /// failure.
        /// </summary>
        public static void PostAsync<T>(string address, object formDataObject, Action<T> callback, Func<Exception, string, bool> errorHandler, IDictionary<string, string> headers = null, ApiType apiType = ApiType.MyPay)
        {
            try
            {
                if (IsReachable(errorHandler))
                {
                    var formData = ConvertToFormDataString(formDataObject);
                    ProcessTask(PostAsync<T>(BaseUrl + address, formData, apiType, headers), callback, errorHandler);
                }
            }
            catch (Exception e)
            {
                errorHandler(e, "Error connecting to the server...");
            }
        }

        /// <summary>
        /// A header is added only when its value is non-null, so an empty but non-null Token is
        /// still sent. Caller headers such as Authorize's x-password are added last, after the
        /// standard ones.
        /// </summary>
        private static void AddHeaders(WebClient webClient, IDictionary<string, string> headers = null)
        {
            if (Token != null)
            {
                webClient.Headers.Add("x-api-token", Token);
            }

            if (MfaToken != null)
            {
                webClient.Headers.Add("x-mfa-token", MfaToken);
            }

            if (Username != null)
            {
                webClient.Headers.Add("x-username", Username);
            }

            if (AppType != null)
            {
                webClient.Headers.Add("x-app-type", AppType);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                    webClient.Headers.Add(header.Key, header.Value);
            }
        }

        /// <summary>
        /// Checks for an error first, then for cancellation, and only then reads the body. When T
        /// is string the raw body is passed on as it is. For any other T, Json.NET deserializes the
        /// body, so with T as IList&lt;int&gt; the body "[1,2]" yields a list of two items.
        /// </summary>
        private static void TaskCompleted<T>(TaskCompletionSource<T> tcs, AsyncCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                tcs.SetException(args.Error);
            }
            else
            {
                if (args.Cancelled)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    var result = GetResult(args);
                    if (result != null)
                    {
                        if (typeof(T) == typeof(string))
                        {
                            tcs.SetResult((T)(object)result);
                        }
                        else
                        {
                            var response = JsonConvert.DeserializeObject<T>(result);
                            tcs.SetResult(response);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Json.NET serializes the payload unless T is statically string at the call site.
        /// </summary>
        private static string ConvertToFormDataString<T>(T formDataObject)
        {
            if (typeof(T) == typeof(string))
            {
                return formDataObject as string;
            }

            return JsonConvert.SerializeObject(formDataObject);
        }

        /// <summary>
        /// Pulls the response body out of whichever of the three completion event types this class
        /// subscribes to. Any other type throws NotSupportedException.
        /// </summary>
        private static string GetResult(AsyncCompletedEventArgs args)
        {
            if (args is DownloadStringCompletedEventArgs)
            {
                return (args as DownloadStringCompletedEventArgs).Result;
            }
            if (args is UploadStringCompletedEventArgs)
            {
                return (args as UploadStringCompletedEventArgs).Result;
            }
            if (args is UploadValuesCompletedEventArgs)
            {
                var uploadValuesCompleted = args as UploadValuesCompletedEventArgs;
                // Upload-values responses are decoded as UTF-8, as the service sends its JSON.
                return Encoding.UTF8.GetString(uploadValuesCompleted.Result);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Both continuations run on the caller's synchronization context, so this must be called
        /// from a thread that has one, such as the UI thread. The first runs only on a fault, the
        /// second only on success.
        /// </summary>
        private static void ProcessTask<T>(Task<T> task, Action<T> callback, Func<Exception, string, bool> errorHandler)
        {
            task.ContinueWith(t => HandleException(t.Exception, errorHandler),
                new CancellationTokenSource().Token,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.FromCurrentSynchronizationContext());

            task.ContinueWith(t => callback(t.Result), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Waits for every task in the array, then continues on the caller's synchronization
        /// context. The callback gets the whole array only when every task ran to completion.
        /// </summary>
        public static void ProcessTasks(Task[] tasks, Action<Task[]> callback,
            Func<Exception, string, bool> errorHandler)
        {
            Task.Factory.ContinueWhenAll(tasks, completedTasks => ProcessTasksOnCompletion(completedTasks, callback, errorHandler), new CancellationTokenSource().Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void ProcessTasksOnCompletion(Task[] tasks, Action<Task[]> callback, Func<Exception, string, bool> errorHandler)
        {
            // Only the first task that did not run to completion is reported. A canceled task has
            // no Exception, so in that case neither errorHandler nor the callback runs.
            var failedTask = tasks.FirstOrDefault(x => !x.Status.Equals(TaskStatus.RanToCompletion));

            if (failedTask != null)
            {
                if (failedTask.Exception != null)
                {
                    HandleException(failedTask.Exception, errorHandler);
                }
            }
            else
            {
                callback(tasks);
            }
        }

        /// <summary>
        /// Calls errorHandler once for each inner exception, each time with the text from
        /// GetMessage. Returning true marks every inner exception as handled so that Handle does
        /// not rethrow, and the handler's own bool result is ignored.
        /// </summary>
        private static void HandleException(AggregateException exception, Func<Exception, string, bool> errorHandler)
        {
            exception.Handle(ex =>
            {
                errorHandler(ex, GetMessage(ex));
                return true;
            });
        }

        private static string GetMessage(Exception ex)
        {
			// For an HTTP error status, the server's status description is used, for example the
			// reason phrase "Not Found" for a 404. Other failures, such as timeouts or DNS errors,
			// use the exception's Message.
			if (ex is WebException webException && webException.Status == WebExceptionStatus.ProtocolError)
			{
				return ((HttpWebResponse)webException.Response).StatusDescription;
			}
			return ex.Message;
		}
    }
}
