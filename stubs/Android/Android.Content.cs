// Stand-in for the Android platform (Mono.Android): contexts, intents, broadcasts, preferences,
// resources, assets, packages, cursors, network state, providers and ringtones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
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
        static string _preferencesFolder;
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

        /// <summary>The resources and assets of the app, which every context shares.</summary>
        internal static Resources AppResources => _resources;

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
                    preferences = new SharedPreferencesImpl(_preferencesFolder == null ? null : System.IO.Path.Combine(_preferencesFolder, name + ".xml"));
                    _preferences[name] = preferences;
                }
                return preferences;
            }
        }

        /// <summary>
        /// Where preference files are kept from now on (in memory only when null); those already
        /// open are dropped, as when the app's process starts again.
        /// </summary>
        internal static void SetPreferencesFolder(string folder)
        {
            lock (_preferences)
            {
                _preferencesFolder = folder;
                _preferences.Clear();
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

        /// <summary>The system services of a new process are made anew.</summary>
        internal static void ResetServices()
        {
            lock (_services)
            {
                _services.Clear();
            }
        }

        /// <summary>
        /// Delivers to the receiver class an explicit intent names; of the implicit broadcasts,
        /// only the launcher's badge count is heard here, and the device shows it.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            if (intent.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
            {
                // The receiver is made and run at once, on the caller's thread, before
                // SendBroadcast returns. Android's SendBroadcast is asynchronous: it returns at
                // once and receivers run later on their own main thread.
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType);
                receiver.OnReceive(this, intent);
            }
            else if (intent.Action == "android.intent.action.BADGE_COUNT_UPDATE")
            {
                StandIn.Note("badge: " + intent.GetIntExtra("badge_count", 0));
            }
        }

        public virtual void StartActivity(Intent intent) => StandIn.StartActivity(this, intent, -1, null);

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
            // The context is not used; only the class is kept. On Android the context supplies the
            // package for the intent's component name.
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
            // Only the data is set, and any type set before is kept. Android's SetData clears a
            // type set earlier; SetDataAndType is how Android sets both.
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
            // Only the type is set, and any data set before is kept. Android's SetType clears data
            // set earlier.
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
    /// One preferences file, held in memory; an editor's changes land on Commit or Apply. Given a
    /// file, it is read when the preferences are first asked for and written, in Android's
    /// format, on each Commit or Apply.
    /// </summary>
    sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly string _file;

        public SharedPreferencesImpl(string file)
        {
            _file = file;
            if (file == null || !File.Exists(file))
            {
                return;
            }
            foreach (var element in XDocument.Load(file).Root.Elements())
            {
                var name = (string)element.Attribute("name");
                switch (element.Name.LocalName)
                {
                    case "string":
                        _values[name] = element.Value;
                        break;
                    case "boolean":
                        _values[name] = (bool)element.Attribute("value");
                        break;
                    case "int":
                        _values[name] = (int)element.Attribute("value");
                        break;
                }
            }
        }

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

        /// <summary>Writes the file, when there is one; the caller holds the lock on the values.</summary>
        void Save()
        {
            if (_file == null)
            {
                return;
            }
            var map = new XElement("map", _values.Select(entry => entry.Value switch
            {
                string text => new XElement("string", new XAttribute("name", entry.Key), text),
                bool flag => new XElement("boolean", new XAttribute("name", entry.Key), new XAttribute("value", flag)),
                _ => new XElement("int", new XAttribute("name", entry.Key), new XAttribute("value", entry.Value))
            }));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_file));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(_file);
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

            /// <summary>
            /// Apply writes the file at once and waits for it, the same as Commit. On Android,
            /// Apply changes the in-memory values at once but writes the file in the background and
            /// returns before that write ends.
            /// </summary>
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
                    _owner.Save();
                }
                _changes.Clear();
                _clear = false;
                // True is given whenever Save returns; a failed write throws out of Save instead.
                // Android's Commit returns false when it cannot write the file.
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
    /// The only other app installed here is the device's mail app, which takes what is sent.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => intent.Action != Intent.ActionSend ? new List<ResolveInfo>()
            : new List<ResolveInfo> { new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = "com.android.email", Name = "com.android.email.activity.ComposeActivity" } } };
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
    /// The app's resources by id: values, images, and the XML of layouts and menus. The table
    /// holds only the framework's list item layouts until the device loads the app's resources;
    /// an id it does not hold is not found, as on Android.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        int _lastNewId = 0x7f7f0000;

        internal Resources(AssetManager assets, DisplayMetrics metrics)
        {
            Assets = assets;
            DisplayMetrics = metrics;
            AddFrameworkLayouts();
        }

        public AssetManager Assets { get; }

        public virtual DisplayMetrics DisplayMetrics { get; }

        public virtual bool GetBoolean(int id) => Get<bool>(id);

        public virtual Color GetColor(int id) => Get<Color>(id);

        /// <summary>A new drawable each time, sharing the image or colour of the resource.</summary>
        public virtual Drawable GetDrawable(int id, Theme theme)
        {
            lock (Values)
            {
                if (Values.TryGetValue(id, out var value) && value is Color color)
                {
                    return new ColorDrawable(color);
                }
            }
            return new BitmapDrawable(this, Get<Bitmap>(id));
        }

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

        /// <summary>The root element of a layout or menu resource.</summary>
        internal XElement GetXml(int id) => Get<XElement>(id);

        internal string GetEntryName(int id)
        {
            lock (Values)
            {
                return _names.TryGetValue(id, out var name) ? name : null;
            }
        }

        /// <summary>
        /// The id of an app resource by kind and entry name; a name the app's Resource class lacks
        /// gets a new id, as the resource compiler gives one to every entry.
        /// </summary>
        internal int GetIdentifier(string type, string name)
        {
            lock (Values)
            {
                var key = type + "/" + name.Replace('.', '_');
                if (!_ids.TryGetValue(key, out var id))
                {
                    id = ++_lastNewId;
                    _ids[key] = id;
                }
                _names[id] = name;
                return id;
            }
        }

        /// <summary>
        /// The id a reference stands for: @string/name, @+id/name, @id/name and the like, or a
        /// framework one such as @android:id/text1.
        /// </summary>
        internal int GetReferenceId(string reference)
        {
            var match = Regex.Match(reference, @"^@\+?(?:([\w.]+):)?(\w+)/(.+)$");
            if (!match.Success)
            {
                throw new NotFoundException("Not a resource reference: " + reference);
            }
            var type = match.Groups[2].Value;
            var name = match.Groups[3].Value;
            if (match.Groups[1].Value != "android")
            {
                return GetIdentifier(type, name);
            }
            var field = typeof(Android.Resource).GetNestedType(char.ToUpperInvariant(type[0]) + type.Substring(1))?.GetFields()
                .FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase));
            return field != null ? (int)field.GetRawConstantValue() : throw new NotFoundException("Resource " + reference);
        }

        /// <summary>A text attribute: the value of a @string reference, or the literal text.</summary>
        internal string ResolveString(string value) => value.StartsWith("@") ? GetString(GetReferenceId(value)) : DecodeString(value);

        /// <summary>A drawable attribute: a #colour, @null, or a @drawable, @mipmap or @color reference.</summary>
        internal Drawable ResolveDrawable(string value)
        {
            if (value == "@null")
            {
                return null;
            }
            return value.StartsWith("#") ? new ColorDrawable(ParseColor(value)) : GetDrawable(GetReferenceId(value), null);
        }

        /// <summary>
        /// Loads the app's resources as the resource compiler packs them: each constant of the
        /// app's Resource class is the id of an entry of its kind (Resource.Style.MyPayTheme_Splash
        /// is the style MyPayTheme.Splash); values/*.xml give strings, colours, integers, booleans
        /// and styles (an id only), layout/ and menu/ their XML, drawable/ and mipmap/ their
        /// images. An unqualified folder comes before qualified ones, and the first entry wins.
        /// </summary>
        internal void Load(Type resourceClass, string directory)
        {
            lock (Values)
            {
                Values.Clear();
                _ids.Clear();
                _names.Clear();
                AddFrameworkLayouts();
                foreach (var kind in resourceClass.GetNestedTypes())
                {
                    var type = kind.Name == "Boolean" ? "bool" : kind.Name.ToLowerInvariant();
                    foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    {
                        var id = (int)field.GetRawConstantValue();
                        _ids[type + "/" + field.Name] = id;
                        _names[id] = field.Name;
                    }
                }
                var references = new List<(int Id, string Reference)>();
                foreach (var folder in Directory.GetDirectories(directory).OrderBy(f => System.IO.Path.GetFileName(f).Contains('-')).ThenBy(f => f, StringComparer.Ordinal))
                {
                    var type = System.IO.Path.GetFileName(folder).Split('-')[0];
                    foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var name = System.IO.Path.GetFileName(file).Split('.')[0];
                        switch (type)
                        {
                            case "values":
                                LoadValues(file, references);
                                break;
                            case "layout":
                            case "menu":
                                Values.TryAdd(GetIdentifier(type, name), XDocument.Load(file).Root);
                                break;
                            case "drawable":
                            case "mipmap":
                                var bitmap = BitmapFactory.DecodeFile(file);
                                if (bitmap != null)
                                {
                                    Values.TryAdd(GetIdentifier(type, name), bitmap);
                                }
                                break;
                        }
                    }
                }
                foreach (var reference in references)
                {
                    Values.TryAdd(reference.Id, Values[GetReferenceId(reference.Reference)]);
                }
            }
        }

        void LoadValues(string file, List<(int Id, string Reference)> references)
        {
            foreach (var element in XDocument.Load(file).Root.Elements())
            {
                var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                var id = GetIdentifier(type, (string)element.Attribute("name"));
                var text = element.Value.Trim();
                if (type != "string" && type != "color" && type != "integer" && type != "bool")
                {
                    continue;
                }
                if (text.StartsWith("@"))
                {
                    references.Add((id, text));
                    continue;
                }
                Values.TryAdd(id, type switch
                {
                    "string" => DecodeString(element.Value),
                    "color" => ParseColor(text),
                    "integer" => int.Parse(text, CultureInfo.InvariantCulture),
                    _ => bool.Parse(text)
                });
            }
        }

        /// <summary>The framework's list item layouts the app uses: each is one text view with id text1.</summary>
        void AddFrameworkLayouts()
        {
            var android = XNamespace.Get(Util.XmlAttributeSet.AndroidNamespace);
            foreach (var field in typeof(Android.Resource.Layout).GetFields())
            {
                Values[(int)field.GetRawConstantValue()] = new XElement("TextView",
                    new XAttribute(android + "id", "@android:id/text1"),
                    new XAttribute(android + "layout_width", "match_parent"),
                    new XAttribute(android + "layout_height", "wrap_content"));
            }
        }

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
        internal static Color ParseColor(string value)
        {
            var hex = value.Trim().TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(unchecked((int)(hex.Length == 6 ? argb | 0xFF000000 : argb)));
        }

        /// <summary>
        /// Text as the resource compiler keeps it: outside double quotes, runs of white space
        /// become one space and the ends are trimmed; the quotes go, and backslash escapes
        /// (\n, \t, \uXXXX, \' and the like) are decoded.
        /// </summary>
        internal static string DecodeString(string raw)
        {
            var text = new StringBuilder();
            var quoted = false;
            var space = false;
            for (var i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c == '"')
                {
                    quoted = !quoted;
                    continue;
                }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    space = true;
                    continue;
                }
                if (space && text.Length > 0)
                {
                    text.Append(' ');
                }
                space = false;
                if (c == '\\' && i + 1 < raw.Length)
                {
                    c = raw[++i];
                    if (c == 'u' && i + 4 < raw.Length)
                    {
                        c = (char)Convert.ToInt32(raw.Substring(i + 1, 4), 16);
                        i += 4;
                    }
                    else
                    {
                        c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
                    }
                }
                text.Append(c);
            }
            return text.ToString();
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
                // AbsolutePath of System.Uri keeps escapes such as %20. Android's Uri.Path gives
                // the decoded path, so a path with escaped characters reads differently here.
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

        /// <summary>The stand-in device is always on a network; the server it reaches may be on this machine.</summary>
        public virtual NetworkInfo ActiveNetworkInfo => new NetworkInfo(true);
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
