// Stand-in for the Android platform (Material, Firebase messaging, Play services tasks and
// analytics, App Center analytics and Azure messaging bindings): the types the app uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs taken from the pages of the view pager it is set up with.</summary>
    public class TabLayout : HorizontalScrollView
    {
        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal AndroidX.ViewPager.Widget.ViewPager ViewPager { get; private set; }

        /// <summary>
        /// Unlike Material's TabLayout, which builds one tab per adapter page and follows the
        /// pager's changes, this stub only stores the pager and creates no tabs.
        /// </summary>
        public virtual void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => ViewPager = viewPager;
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract Java.Lang.Object Result { get; }
    }

    internal sealed class CompletedTask : Task
    {
        public CompletedTask(Java.Lang.Object result)
        {
            Result = result;
        }

        public override bool IsComplete => true;

        public override Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics _instance = new GoogleAnalytics();

        GoogleAnalytics()
        {
        }

        public static GoogleAnalytics GetInstance(Context context) => _instance;

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    /// <summary>Keeps the hits it is sent, each with the screen name set at the time.</summary>
    public class Tracker : Java.Lang.Object
    {
        internal readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>>();
        string _screenName;

        internal Tracker(string trackingId)
        {
            TrackingId = trackingId;
        }

        internal string TrackingId { get; }

        internal bool ExceptionReporting { get; private set; }

        public void EnableExceptionReporting(bool enable) => ExceptionReporting = enable;

        /// <summary>
        /// The real tracker dispatches hits to the Google Analytics service; this stub keeps each
        /// one in Hits and writes a note.
        /// </summary>
        public void Send(IDictionary<string, string> @params)
        {
            var hit = new Dictionary<string, string>(@params);
            if (_screenName != null)
            {
                hit["&cd"] = _screenName;
            }
            Hits.Add(hit);
            Android.Runtime.StandIn.Note("analytics: " + string.Join(" ", hit.OrderBy(p => p.Key).Select(p => p.Key.TrimStart('&') + "=" + p.Value)));
        }

        public void SetScreenName(string screenName) => _screenName = screenName;
    }

    public class HitBuilders : Java.Lang.Object
    {
        public class ScreenViewBuilder : Java.Lang.Object
        {
            public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
        }

        public class EventBuilder : Java.Lang.Object
        {
            readonly Dictionary<string, string> _params = new Dictionary<string, string> { ["&t"] = "event" };

            public EventBuilder SetAction(string action) => Set("&ea", action);

            public EventBuilder SetCategory(string category) => Set("&ec", category);

            public EventBuilder SetLabel(string label) => Set("&el", label);

            public IDictionary<string, string> Build() => new Dictionary<string, string>(_params);

            EventBuilder Set(string key, string value)
            {
                _params[key] = value;
                return this;
            }
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>
    /// The messaging client: this installation's token, made once per process.
    /// </summary>
    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly FirebaseMessaging _instance = new FirebaseMessaging();
        readonly string _token = Guid.NewGuid().ToString("N");

        FirebaseMessaging()
        {
        }

        public static FirebaseMessaging Instance => _instance;

        /// <summary>
        /// The real call returns a task that completes later and can fail; this stub returns a task
        /// that is already complete and holds a random hexadecimal token.
        /// </summary>
        public virtual Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.CompletedTask(_token);
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService()
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, string> _data = new Dictionary<string, string>();

            /// <summary>
            /// The real builder addresses the message to this argument; this stub ignores it.
            /// </summary>
            public Builder(string to)
            {
            }

            public Builder AddData(string key, string value)
            {
                _data[key] = value;
                return this;
            }

            public RemoteMessage Build() => new RemoteMessage(new Dictionary<string, string>(_data));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>Keeps the events it is given with their properties.</summary>
    public static class Analytics
    {
        internal static readonly List<(string Name, IDictionary<string, string> Properties)> Events = new List<(string, IDictionary<string, string>)>();

        /// <summary>
        /// App Center sends events to its service; this stub only records each name and its
        /// properties in Events.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
            {
                Events.Add((name, properties));
            }
            Android.Runtime.StandIn.Note("app center: " + name);
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class NotificationHub : Java.Lang.Object
    {
    }
}
