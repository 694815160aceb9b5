// Stand-in for the Android platform (Mono.Android): build information, bundles, external storage,
// handlers, binders, display metrics, attribute sets and the log.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        IceCreamSandwichMr1 = 15,
        Lollipop = 21,
        M = 23,
        O = 26,
        P = 28
    }

    /// <summary>
    /// The stand-in reports itself as a device running Android 9.
    /// </summary>
    public static class Build
    {
        public static string Model => "Stand-in device";

        public static class VERSION
        {
            public static string Release => "9";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public interface IParcelable : IJavaObject
    {
    }

    /// <summary>
    /// Values by key; a value read as another type than it was put gives the default, as on
    /// Android.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _map;

        public Bundle()
        {
            _map = new Dictionary<string, object>();
        }

        public Bundle(Bundle b)
        {
            _map = new Dictionary<string, object>(b._map);
        }

        public ICollection<string> KeySet() => _map.Keys;

        public bool ContainsKey(string key) => _map.ContainsKey(key);

        public void PutAll(Bundle bundle)
        {
            foreach (var entry in bundle._map)
            {
                _map[entry.Key] = entry.Value;
            }
        }

        public bool GetBoolean(string key) => GetBoolean(key, false);

        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);

        public Bundle GetBundle(string key) => Get<Bundle>(key, null);

        public double GetDouble(string key) => GetDouble(key, 0d);

        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);

        public int GetInt(string key) => GetInt(key, 0);

        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);

        public Java.Lang.Object GetParcelable(string key) => Get<IParcelable>(key, null) as Java.Lang.Object;

        public Java.IO.ISerializable GetSerializable(string key) => Get<Java.IO.ISerializable>(key, null);

        public string GetString(string key) => Get<string>(key, null);

        public string GetString(string key, string defaultValue) => Get<string>(key, null) ?? defaultValue;

        public string[] GetStringArray(string key) => Get<string[]>(key, null);

        public void PutBoolean(string key, bool value) => _map[key] = value;

        public void PutBundle(string key, Bundle value) => _map[key] = value;

        public void PutDouble(string key, double value) => _map[key] = value;

        public void PutInt(string key, int value) => _map[key] = value;

        public void PutParcelable(string key, IParcelable value) => _map[key] = value;

        public void PutSerializable(string key, Java.IO.ISerializable value) => _map[key] = value;

        public void PutString(string key, string value) => _map[key] = value;

        public void PutStringArray(string key, string[] value) => _map[key] = value;

        T Get<T>(string key, T defaultValue) => _map.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    /// <summary>
    /// Runs posted actions on the thread that made the handler: on the UI thread's message loop
    /// when made there (where a removal drops the pending ones), else on that thread's
    /// synchronization context, or with none on a pool thread.
    /// </summary>
    public class Handler : Java.Lang.Object
    {
        readonly SynchronizationContext _context;
        CancellationTokenSource _pending = new CancellationTokenSource();

        public Handler()
        {
            _context = SynchronizationContext.Current;
        }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (_context is MessageLoop loop)
            {
                loop.Enqueue(action, delayMillis, this);
                return true;
            }
            var token = _pending.Token;
            Task.Delay(TimeSpan.FromMilliseconds(System.Math.Max(0, delayMillis))).ContinueWith(_ =>
            {
                if (_context == null)
                {
                    if (!token.IsCancellationRequested)
                    {
                        action();
                    }
                    return;
                }
                _context.Post(state =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        action();
                    }
                }, null);
            });
            return true;
        }

        /// <summary>
        /// Drops every pending action (only a null token is used, which means all).
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            (_context as MessageLoop)?.Remove(this);
            Interlocked.Exchange(ref _pending, new CancellationTokenSource()).Cancel();
        }
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public event EventHandler CancelEvent;

        public void Cancel()
        {
            if (!IsCanceled)
            {
                IsCanceled = true;
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// External storage is a folder of the device's data (under the temporary directory of this
    /// machine when the device names none); its public folders exist, as on a phone.
    /// </summary>
    public static class Environment
    {
        internal static string ExternalStorageDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard");

        public static string DirectoryDcim => "DCIM";

        public static string DirectoryPictures => "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ExternalStorageDirectory, type)).FullName);
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
    }

    /// <summary>
    /// The attributes of one element of a layout or menu file, as the inflater hands them to a
    /// view's constructor.
    /// </summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        readonly XElement _element;

        public XmlAttributeSet(XElement element)
        {
            _element = element;
        }

        /// <summary>The raw value of an attribute, or null when the element has none.</summary>
        public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? string.Empty));

        /// <summary>An android: attribute's raw value, or null.</summary>
        internal string this[string name] => GetAttributeValue(AndroidNamespace, name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;

        public int DensityDpi { get; set; } = 160;

        public int HeightPixels { get; set; } = 640;

        public int WidthPixels { get; set; } = 360;

        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density;
            DensityDpi = o.DensityDpi;
            HeightPixels = o.HeightPixels;
            WidthPixels = o.WidthPixels;
        }
    }

    /// <summary>
    /// Log lines go to the trace listeners, as logcat lines go to the log buffer.
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            var line = priority + "/" + tag + ": " + msg;
            System.Diagnostics.Trace.WriteLine(line);
            return line.Length;
        }
    }
}
