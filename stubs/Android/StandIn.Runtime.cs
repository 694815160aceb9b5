// Stand-in for the Android platform (Mono.Android): the running parts the stand-in device drives.
// The UI thread with its message loop, the activity manager with its activity stack, and the
// record of what the app showed besides its windows (dialogs, popup menus, toasts, notifications,
// analytics hits, crashes). StandIn is an entry for the stand-in device only; the app never uses it.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    /// <summary>
    /// What the device does to the app's process: start its UI thread, run work on it and wait
    /// until it is idle, press Back, touch views and the fingerprint reader, deliver push
    /// messages, and read what is shown.
    /// </summary>
    public static partial class StandIn
    {
        const int Created = 1;
        const int Started = 2;
        const int Resumed = 3;

        static readonly List<ActivityRecord> _activities = new List<ActivityRecord>();
        static readonly List<string> _log = new List<string>();
        static MessageLoop _loop;
        static Firebase.Messaging.FirebaseMessagingService _messagingService;
        static System.Diagnostics.ActivityListener _httpListener;

        /// <summary>The dialogs showing, last on top.</summary>
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();

        internal static readonly List<AndroidX.AppCompat.Widget.PopupMenu> Popups = new List<AndroidX.AppCompat.Widget.PopupMenu>();

        /// <summary>The notifications posted, in order, with their ids.</summary>
        internal static readonly List<(int Id, Notification Notification)> Notifications = new List<(int, Notification)>();

        static MessageLoop Loop => _loop ?? throw new InvalidOperationException("The UI thread is not started.");

        static ActivityRecord Top => _activities.LastOrDefault();

        /// <summary>The activity on top, or null when another app or none is shown.</summary>
        public static Activity CurrentActivity => Top?.Activity;

        /// <summary>The intent another app on top was started with, or null.</summary>
        public static Intent OutsideIntent => Top != null && Top.Activity == null ? Top.Intent : null;

        /// <summary>
        /// Starts the UI thread of a new process of the app: the activities, dialogs, records and
        /// services of an earlier process are gone.
        /// </summary>
        public static void StartUiThread()
        {
            StopUiThread();
            _activities.Clear();
            Dialogs.Clear();
            Popups.Clear();
            Notifications.Clear();
            lock (_log)
            {
                _log.Clear();
            }
            _messagingService = null;
            _httpListener ??= ListenToHttpClient();
            Context.ResetServices();
            AndroidX.LocalBroadcastManager.Content.LocalBroadcastManager.Reset();
            AndroidX.Core.Hardware.Fingerprint.FingerprintManagerCompat.From(null).Reset();
            _loop = new MessageLoop();
        }

        /// <summary>
        /// A request the app sends through HttpClient (its uploads and downloads) is in flight on
        /// the UI thread it was sent under until its answer comes, as a WebClient request is.
        /// </summary>
        static System.Diagnostics.ActivityListener ListenToHttpClient()
        {
            var listener = new System.Diagnostics.ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref System.Diagnostics.ActivityCreationOptions<System.Diagnostics.ActivityContext> options) => System.Diagnostics.ActivitySamplingResult.PropagationData,
                ActivityStarted = activity =>
                {
                    var loop = _loop;
                    activity.SetCustomProperty(nameof(MessageLoop), loop);
                    loop?.OperationStarted();
                },
                ActivityStopped = activity => (activity.GetCustomProperty(nameof(MessageLoop)) as MessageLoop)?.OperationCompleted()
            };
            System.Diagnostics.ActivitySource.AddActivityListener(listener);
            return listener;
        }

        public static void StopUiThread()
        {
            _loop?.Quit();
            _loop = null;
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void RunOnUiThread(Action action) => Loop.Invoke(action);

        public static T RunOnUiThread<T>(Func<T> func)
        {
            var result = default(T);
            Loop.Invoke(() => result = func());
            return result;
        }

        /// <summary>
        /// Waits until nothing is queued on the UI thread or the thread pool, no asynchronous
        /// operation is in flight and no handler message is due soon; false when the timeout
        /// passed first.
        /// </summary>
        public static bool WaitUntilIdle(TimeSpan timeout) => Loop.WaitUntilIdle(timeout);

        /// <summary>Grants the permissions the manifest asks for, as an install does.</summary>
        public static void GrantManifestPermissions(string manifestPath)
        {
            XNamespace android = Util.XmlAttributeSet.AndroidNamespace;
            var names = XDocument.Load(manifestPath).Root.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name"));
            lock (Context.GrantedPermissions)
            {
                foreach (var name in names.Where(n => n != null))
                {
                    Context.GrantedPermissions.Add(name);
                }
            }
        }

        /// <summary>The toasts, notifications, analytics hits and crashes since the last call.</summary>
        public static IList<string> TakeLog()
        {
            lock (_log)
            {
                var lines = _log.ToList();
                _log.Clear();
                return lines;
            }
        }

        /// <summary>
        /// The Back key (on the UI thread): closes a popup menu, else cancels the top dialog if it
        /// may be cancelled, else goes to the activity, or leaves the other app on top.
        /// </summary>
        public static void PressBack()
        {
            var top = Top;
            var popup = Popups.LastOrDefault(p => top != null && OwnerOf(p.Anchor?.Context) == top.Activity);
            if (popup != null)
            {
                popup.Dismiss();
                return;
            }
            if (top == null)
            {
                return;
            }
            var dialog = DialogsOf(top.Activity).LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
                return;
            }
            if (top.Activity == null)
            {
                FinishRecord(top);
                return;
            }
            top.Activity.OnBackPressed();
        }

        /// <summary>
        /// The Home key, then the app's icon on the launcher (on the UI thread): the activity on
        /// top stops, then comes back to the front as Android brings back a task still running.
        /// </summary>
        public static void LeaveAndReturn()
        {
            var top = Top;
            if (top?.Activity != null)
            {
                Stop(top);
                Bring(top);
            }
        }

        /// <summary>
        /// The other app on top finishes with this result (on the UI thread), as when the user has
        /// chosen something in it; the activity or fragment that started it for a result gets it.
        /// </summary>
        public static void FinishOutside(Result resultCode, Intent data)
        {
            var top = Top;
            if (top == null || top.Activity != null)
            {
                throw new InvalidOperationException("No other app is shown.");
            }
            top.ResultCode = resultCode;
            top.ResultData = data;
            FinishRecord(top);
        }

        /// <summary>A finger on the view (on the UI thread): down, then up to the view that took the down.</summary>
        public static void Touch(View view)
        {
            View target = null;
            for (var v = view; v != null && target == null; v = v.Parent as View)
            {
                if (v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0)))
                {
                    target = v;
                }
            }
            target?.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0));
        }

        /// <summary>Lays out the lists under root (on the UI thread): their rows come from their adapters.</summary>
        public static void Layout(View root)
        {
            if (root.Visibility == ViewStates.Gone)
            {
                return;
            }
            (root as AdapterView)?.LayoutRows();
            if (root is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    Layout(group.GetChildAt(i));
                }
            }
        }

        /// <summary>A finger on the fingerprint reader (on the UI thread); false when nothing listens.</summary>
        public static bool TouchFingerprint(bool recognised) => AndroidX.Core.Hardware.Fingerprint.FingerprintManagerCompat.From(null).Touch(recognised);

        /// <summary>
        /// Delivers a data message to the app's messaging service (the class with [Service] that
        /// derives from FirebaseMessagingService), on a worker thread as Firebase does.
        /// </summary>
        public static void DeliverMessage(IDictionary<string, string> data)
        {
            var loop = Loop;
            var service = RunOnUiThread(() => _messagingService ??= CreateMessagingService());
            var builder = new Firebase.Messaging.RemoteMessage.Builder("device");
            foreach (var entry in data)
            {
                builder.AddData(entry.Key, entry.Value);
            }
            var message = builder.Build();
            loop.OperationStarted();
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    service.OnMessageReceived(message);
                }
                catch (Exception e)
                {
                    Crashed(e);
                }
                finally
                {
                    loop.OperationCompleted();
                }
            });
        }

        /// <summary>The dialogs of the activity showing, last on top.</summary>
        internal static IEnumerable<Dialog> DialogsOf(Activity activity) => Dialogs.Where(d => OwnerOf(d.Context) == activity).ToList();

        /// <summary>The options menu of the activity and its fragments that have one.</summary>
        internal static IMenu OptionsMenu(Activity activity)
        {
            var menu = new MenuBuilder();
            activity.OnCreateOptionsMenu(menu);
            foreach (var fragment in MenuFragments(activity))
            {
                fragment.OnCreateOptionsMenu(menu, activity.MenuInflater);
            }
            return menu;
        }

        internal static bool SelectOptionsItem(Activity activity, IMenuItem item)
        {
            return activity.OnOptionsItemSelected(item) || MenuFragments(activity).Any(f => f.OnOptionsItemSelected(item));
        }

        internal static void Note(string line)
        {
            lock (_log)
            {
                _log.Add(line);
            }
        }

        internal static void Crashed(Exception e)
        {
            var frames = (e.StackTrace ?? string.Empty).Split('\n').Take(4).Select(f => f.Trim());
            Note("crash: " + e.GetType().Name + ": " + e.Message + " " + string.Join(" ", frames));
        }

        internal static void Notified(int id, Notification notification)
        {
            lock (Notifications)
            {
                Notifications.Add((id, notification));
            }
            var actions = notification.Actions == null ? string.Empty : string.Concat(notification.Actions.Select(a => " [" + a.Title + "]"));
            Note("notification " + id + ": " + notification.Extras.GetString(Notification.ExtraTitle) + " - " + notification.Extras.GetString(Notification.ExtraText) + actions);
        }

        /// <summary>The texts of the text views in the view, joined.</summary>
        internal static string TextOf(View view)
        {
            if (view is TextView text)
            {
                return text.Text;
            }
            var group = view as ViewGroup;
            var texts = Enumerable.Range(0, group?.ChildCount ?? 0).Select(i => TextOf(group.GetChildAt(i))).Where(t => !string.IsNullOrEmpty(t));
            return string.Join(" ", texts);
        }

        /// <summary>Runs the action on the UI thread later, or now when no UI thread runs.</summary>
        internal static void Post(Action action)
        {
            var loop = _loop;
            if (loop == null)
            {
                action();
            }
            else
            {
                loop.Enqueue(action, 0, null);
            }
        }

        internal static void StartActivity(Context context, Intent intent, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            var loop = _loop ?? throw new ActivityNotFoundException("No activity manager runs to start " + (intent.ComponentType?.FullName ?? intent.Action));
            var caller = requestCode >= 0 ? context as Activity : null;
            loop.Enqueue(() => Launch(intent, caller, requestCode, fragment), 0, null);
        }

        internal static void FinishActivity(Activity activity)
        {
            Post(() =>
            {
                var record = _activities.FirstOrDefault(r => r.Activity == activity);
                if (record != null)
                {
                    FinishRecord(record);
                }
            });
        }

        static Activity OwnerOf(Context context)
        {
            for (var c = context; c != null; c = (c as ContextWrapper)?.BaseContext)
            {
                if (c is Activity activity)
                {
                    return activity;
                }
            }
            return null;
        }

        static IEnumerable<AndroidX.Fragment.App.Fragment> MenuFragments(Activity activity)
        {
            var manager = (activity as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager;
            return manager == null ? Enumerable.Empty<AndroidX.Fragment.App.Fragment>() : WithChildren(manager).Where(f => f.HasOptionsMenu).ToList();
        }

        static IEnumerable<AndroidX.Fragment.App.Fragment> WithChildren(AndroidX.Fragment.App.FragmentManager manager)
        {
            foreach (var fragment in manager.Fragments)
            {
                yield return fragment;
                if (fragment.ChildManager != null)
                {
                    foreach (var child in WithChildren(fragment.ChildManager))
                    {
                        yield return child;
                    }
                }
            }
        }

        static Firebase.Messaging.FirebaseMessagingService CreateMessagingService()
        {
            var type = Application.Context.GetType().Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract
                && typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null)
                ?? throw new InvalidOperationException("The app has no messaging service.");
            var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            return service;
        }

        /// <summary>
        /// Starts what the intent names: an activity of the app, in Android's order (the one on top
        /// pauses, the new one is created, started and resumed, then the one below stops), or the
        /// screen of another app for an intent naming no class.
        /// </summary>
        static void Launch(Intent intent, Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            var previous = Top;
            var leaving = new List<ActivityRecord>();
            var type = intent.ComponentType;
            var attribute = type?.GetCustomAttribute<ActivityAttribute>();
            if (type != null)
            {
                var singleTop = attribute?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
                ActivityRecord existing = null;
                if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
                {
                    leaving.AddRange(_activities);
                }
                else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && (existing = _activities.LastOrDefault(r => r.Activity?.GetType() == type)) != null)
                {
                    leaving.AddRange(_activities.Skip(_activities.IndexOf(existing) + 1));
                    if (!singleTop)
                    {
                        leaving.Add(existing);
                        existing = null;
                    }
                }
                else if (singleTop && previous?.Activity?.GetType() == type)
                {
                    existing = previous;
                }
                if (existing != null && singleTop)
                {
                    if (previous.State == Resumed)
                    {
                        Pause(previous);
                    }
                    existing.Activity.PerformNewIntent(intent);
                    Bring(existing);
                    leaving.ForEach(Destroy);
                    return;
                }
            }

            if (previous?.State == Resumed)
            {
                Pause(previous);
            }
            var record = new ActivityRecord { Intent = intent, Caller = caller, CallerFragment = fragment, RequestCode = requestCode, NoHistory = attribute?.NoHistory == true };
            _activities.Add(record);
            if (type == null)
            {
                record.State = Resumed;
                Note("outside: another app shows " + (intent.Action ?? "an intent"));
            }
            else
            {
                var activity = (Activity)Activator.CreateInstance(type);
                record.Activity = activity;
                activity.Intent = intent;
                if (attribute?.Label != null)
                {
                    activity.Title = attribute.Label;
                }
                activity.PerformCreate(null);
                record.State = Created;
                if (activity.IsFinishing)
                {
                    Destroy(record);
                    leaving.ForEach(Destroy);
                    if (previous != null && _activities.Contains(previous))
                    {
                        Bring(previous);
                    }
                    return;
                }
                activity.PerformStart();
                record.State = Started;
                activity.PerformResume();
                record.State = Resumed;
            }
            if (previous != null && !leaving.Contains(previous) && _activities.Contains(previous))
            {
                Stop(previous);
                if (previous.NoHistory || previous.Activity?.IsFinishing == true)
                {
                    Destroy(previous);
                }
            }
            leaving.ForEach(Destroy);
        }

        /// <summary>
        /// Takes the record off the stack; the one below comes back, gets the result it asked for
        /// and resumes before the finished one stops and is destroyed.
        /// </summary>
        static void FinishRecord(ActivityRecord record)
        {
            var wasTop = record == Top;
            if (record.State == Resumed)
            {
                Pause(record);
            }
            _activities.Remove(record);
            var next = wasTop ? Top : null;
            if (next != null && next.State == Created)
            {
                next.Activity?.PerformRestart();
                next.Activity?.PerformStart();
                next.State = Started;
            }
            DeliverResult(record);
            if (next != null && next.State == Started)
            {
                next.Activity?.PerformResume();
                next.State = Resumed;
            }
            Destroy(record);
        }

        static void DeliverResult(ActivityRecord record)
        {
            if (record.RequestCode < 0 || record.Caller == null || !_activities.Any(r => r.Activity == record.Caller))
            {
                return;
            }
            var resultCode = record.Activity?.ResultCode ?? record.ResultCode;
            var data = record.Activity != null ? record.Activity.ResultData : record.ResultData;
            if (record.CallerFragment != null)
            {
                record.CallerFragment.OnActivityResult(record.RequestCode, resultCode, data);
            }
            else
            {
                record.Caller.PerformActivityResult(record.RequestCode, resultCode, data);
            }
        }

        static void Pause(ActivityRecord record)
        {
            record.Activity?.PerformPause();
            record.State = Started;
        }

        static void Stop(ActivityRecord record)
        {
            if (record.State == Resumed)
            {
                Pause(record);
            }
            if (record.State == Started)
            {
                record.Activity?.PerformStop();
                record.State = Created;
            }
        }

        /// <summary>Brings a paused or stopped record back to the front, resumed.</summary>
        static void Bring(ActivityRecord record)
        {
            if (record.State == Created)
            {
                record.Activity?.PerformRestart();
                record.Activity?.PerformStart();
                record.State = Started;
            }
            if (record.State == Started)
            {
                record.Activity?.PerformResume();
                record.State = Resumed;
            }
        }

        static void Destroy(ActivityRecord record)
        {
            Stop(record);
            _activities.Remove(record);
            if (record.Activity != null && record.State > 0)
            {
                record.State = 0;
                record.Activity.PerformDestroy();
                Dialogs.RemoveAll(d => OwnerOf(d.Context) == record.Activity);
                Popups.RemoveAll(p => OwnerOf(p.Anchor?.Context) == record.Activity);
            }
        }

        /// <summary>An activity on the stack, or the screen of another app (no activity).</summary>
        sealed class ActivityRecord
        {
            public Activity Activity;
            public Intent Intent;
            public Activity Caller;
            public AndroidX.Fragment.App.Fragment CallerFragment;
            public int RequestCode;
            public bool NoHistory;
            public int State;
            public Result ResultCode = Result.Canceled;
            public Intent ResultData;
        }
    }

    /// <summary>
    /// The UI thread: messages run in the order they fall due. Asynchronous operations started
    /// through this context (WebClient's, and HttpClient requests) are counted until they complete.
    /// </summary>
    internal sealed class MessageLoop : SynchronizationContext
    {
        /// <summary>A handler message due within this time keeps the loop busy.</summary>
        const long SoonMillis = 1500;
        /// <summary>Idle (nothing queued on the thread pool either) must last this long, for work hopping through it.</summary>
        const long QuietMillis = 50;

        readonly object _lock = new object();
        readonly List<Message> _messages = new List<Message>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        int _operations;
        bool _running;
        bool _quit;

        public MessageLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), 0, null);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted()
        {
            lock (_lock)
            {
                _operations++;
            }
        }

        public override void OperationCompleted()
        {
            lock (_lock)
            {
                _operations--;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Queues the action after delayMillis; owner lets Remove drop it.</summary>
        internal void Enqueue(Action action, long delayMillis, object owner)
        {
            lock (_lock)
            {
                var message = new Message(_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), action, owner);
                var index = _messages.FindIndex(m => m.Due > message.Due);
                _messages.Insert(index < 0 ? _messages.Count : index, message);
                Monitor.PulseAll(_lock);
            }
        }

        internal void Remove(object owner)
        {
            lock (_lock)
            {
                _messages.RemoveAll(m => m.Owner == owner);
                Monitor.PulseAll(_lock);
            }
        }

        internal void Invoke(Action action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0, null);
                done.Wait();
            }
            error?.Throw();
        }

        internal bool WaitUntilIdle(TimeSpan timeout)
        {
            var deadline = _clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds;
            var idleSince = -1L;
            lock (_lock)
            {
                while (true)
                {
                    var now = _clock.ElapsedMilliseconds;
                    var busy = _running || _operations > 0 || ThreadPool.PendingWorkItemCount > 0 || (_messages.Count > 0 && _messages[0].Due <= now + SoonMillis);
                    if (busy)
                    {
                        idleSince = -1;
                    }
                    else if (idleSince < 0)
                    {
                        idleSince = now;
                    }
                    else if (now - idleSince >= QuietMillis)
                    {
                        return true;
                    }
                    if (now >= deadline)
                    {
                        return false;
                    }
                    Monitor.Wait(_lock, (int)Math.Min(QuietMillis, deadline - now));
                }
            }
        }

        internal void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Message message;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_quit)
                        {
                            return;
                        }
                        var now = _clock.ElapsedMilliseconds;
                        if (_messages.Count > 0 && _messages[0].Due <= now)
                        {
                            message = _messages[0];
                            _messages.RemoveAt(0);
                            _running = true;
                            break;
                        }
                        Monitor.Wait(_lock, _messages.Count > 0 ? (int)(_messages[0].Due - now) : Timeout.Infinite);
                    }
                }
                try
                {
                    message.Action();
                }
                catch (Exception e)
                {
                    StandIn.Crashed(e);
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                        Monitor.PulseAll(_lock);
                    }
                }
            }
        }

        sealed class Message
        {
            public Message(long due, Action action, object owner)
            {
                Due = due;
                Action = action;
                Owner = owner;
            }

            public long Due { get; }

            public Action Action { get; }

            public object Owner { get; }
        }
    }
}
