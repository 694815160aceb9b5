// Stand-in for the Android platform (Mono.Android): contexts, intents, broadcasts, preferences,
// resources, assets, packages, cursors, network state, providers and ringtones.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    /// <summary>
    /// What every context shares in one process: preferences by file name, the system services,
    /// the app's resources and assets. Starting activities needs the activity manager of the
    /// device; without one no activity is found.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        static readonly Dictionary<string, SharedPreferencesImpl> _preferences = new Dictionary<string, SharedPreferencesImpl>();
        static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();
        static readonly Resources _resources = new Resources(new AssetManager(), new DisplayMetrics());
        static readonly ContentResolver _contentResolver = new ContentResolver();
        static readonly PackageManager _packageManager = new PackageManager();
        /// <summary>The permissions granted to the app, by the device.</summary>
        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();
        LayoutInflater _inflater;

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext => Application.Context;

        public virtual AssetManager Assets => _resources.Assets;

        public virtual ContentResolver ContentResolver => _contentResolver;

        public virtual PackageManager PackageManager => _packageManager;

        public virtual Resources Resources => _resources;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Permission CheckSelfPermission(string permission)
        {
            lock (GrantedPermissions)
            {
                return GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferences)
            {
                if (!_preferences.TryGetValue(name, out var preferences))
                {
                    preferences = new SharedPreferencesImpl();
                    _preferences[name] = preferences;
                }
                return preferences;
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return _inflater ??= new LayoutInflater(this);
            }
            lock (_services)
            {
                if (!_services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        ClipboardService => new ClipboardManager(),
                        ConnectivityService => new Net.ConnectivityManager(),
                        InputMethodService => new InputMethodManager(),
                        NotificationService => new NotificationManager(),
                        WindowService => new WindowManagerImpl(_resources.DisplayMetrics),
                        _ => null
                    };
                    _services[name] = service;
                }
                return service;
            }
        }

        /// <summary>
        /// Delivers to the receiver class an explicit intent names; an implicit broadcast reaches
        /// no receiver here.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            if (intent.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType);
                receiver.OnReceive(this, intent);
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            throw new ActivityNotFoundException("No activity manager runs to start " + (intent.ComponentType?.FullName ?? intent.Action));
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base)
        {
            BaseContext = @base;
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 536870912,
        NewTask = 268435456,
        ClearTop = 67108864,
        ClearTask = 32768
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public virtual string Action { get; set; }

        public virtual Net.Uri Data { get; private set; }

        public virtual ActivityFlags Flags { get; private set; }

        public virtual string Package { get; private set; }

        public virtual string Type { get; private set; }

        /// <summary>The class an explicit intent names.</summary>
        internal Type ComponentType { get; }

        /// <summary>A copy of the extras, or null when none were put.</summary>
        public virtual Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public virtual Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public virtual Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public virtual Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public virtual Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public virtual Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public virtual bool GetBooleanExtra(string name, bool defaultValue) => _extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public virtual int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;

        public virtual string GetStringExtra(string name) => _extras?.GetString(name);

        public virtual Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);

        public virtual Intent PutExtra(string name, string value) => Put(b => b.PutString(name, value));

        public virtual Intent PutExtra(string name, bool value) => Put(b => b.PutBoolean(name, value));

        public virtual Intent PutExtra(string name, int value) => Put(b => b.PutInt(name, value));

        public virtual Intent PutExtra(string name, Bundle value) => Put(b => b.PutBundle(name, value));

        public virtual Intent PutExtra(string name, IParcelable value) => Put(b => b.PutParcelable(name, value));

        public virtual Intent PutExtras(Bundle extras) => Put(b => b.PutAll(extras));

        Intent Put(Action<Bundle> put)
        {
            put(_extras ??= new Bundle());
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Name { get; set; }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }

    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();

        ISharedPreferencesEditor Clear();

        bool Commit();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>
    /// One preferences file, held in memory; an editor's changes land on Commit or Apply.
    /// </summary>
    sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }
                return value is T typed ? typed : throw new InvalidCastException(key + " holds " + value.GetType().Name);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferencesImpl _owner;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            public Editor(SharedPreferencesImpl owner)
            {
                _owner = owner;
            }

            public void Apply() => Commit();

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                lock (_owner._values)
                {
                    if (_clear)
                    {
                        _owner._values.Clear();
                    }
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                        {
                            _owner._values.Remove(change.Key);
                        }
                        else
                        {
                            _owner._values[change.Key] = change.Value;
                        }
                    }
                }
                _changes.Clear();
                _clear = false;
                return true;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> _items = new List<Item>();

        ClipData(string label, Item item)
        {
            Label = label;
            _items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => _items.Count;

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        internal ClipboardManager()
        {
        }

        public ClipData PrimaryClip { get; set; }

        public bool HasPrimaryClip => PrimaryClip != null;

        public string Text
        {
            get { return PrimaryClip?.GetItemAt(0).Text; }
            set { PrimaryClip = ClipData.NewPlainText(null, value); }
        }
    }

    /// <summary>
    /// No content provider is installed here, so a query finds no provider and gives null.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536
    }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }

        public string PackageName { get; set; }
    }

    public class ActivityInfo : PackageItemInfo
    {
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    /// <summary>
    /// No other app is installed here, so no activity of another package handles an intent.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Opens the app's asset files from the Assets folder beside the program.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        internal string Root { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Root, fileName));
    }

    /// <summary>
    /// The app's resource values by id. The table stays empty until the device loads the app's
    /// values and drawables; an id it does not hold is not found, as on Android.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();

        internal Resources(AssetManager assets, DisplayMetrics metrics)
        {
            Assets = assets;
            DisplayMetrics = metrics;
        }

        public AssetManager Assets { get; }

        public virtual DisplayMetrics DisplayMetrics { get; }

        public virtual bool GetBoolean(int id) => Get<bool>(id);

        public virtual Color GetColor(int id) => Get<Color>(id);

        public virtual Drawable GetDrawable(int id, Theme theme) => Get<Drawable>(id);

        public virtual int GetInteger(int id) => Get<int>(id);

        public virtual string GetString(int id) => Get<string>(id);

        T Get<T>(int id)
        {
            lock (Values)
            {
                if (Values.TryGetValue(id, out var value) && value is T typed)
                {
                    return typed;
                }
            }
            throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " as " + typeof(T).Name);
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public sealed class Theme : Java.Lang.Object
        {
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        void Close();

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        bool MoveToFirst();
    }

    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }
}

namespace Android.Net
{
    using Java.IO;

    public class Uri : Java.Lang.Object
    {
        readonly string _uri;

        Uri(string uri, string path)
        {
            _uri = uri;
            Path = path;
        }

        public virtual string Path { get; }

        public static Uri FromFile(File file) => new Uri("file://" + file.Path, file.Path);

        public static Uri Parse(string uriString)
        {
            var path = uriString;
            if (System.Uri.TryCreate(uriString, UriKind.Absolute, out var parsed))
            {
                path = parsed.AbsolutePath;
            }
            return new Uri(uriString, path);
        }

        public override string ToString() => _uri;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected)
        {
            IsConnected = connected;
        }

        public virtual bool IsConnected { get; }
    }

    /// <summary>
    /// Reports this machine's network as the active one.
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager()
        {
        }

        public virtual NetworkInfo ActiveNetworkInfo =>
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo(true) : null;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSecuritySettings = "android.settings.SECURITY_SETTINGS";
    }

    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public static class MediaColumns
        {
            public const string Data = "_data";
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public class RingtoneManager : Java.Lang.Object
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) =>
            Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type.ToString().ToLowerInvariant()));
    }
}
