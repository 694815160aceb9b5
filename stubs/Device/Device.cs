// Stand-in device: boots the device with the app installed and acts on it as a user would. Each
// command runs on the app's UI thread, then the device waits until the app is idle and gives the
// screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Stubs.Device
{
    /// <summary>
    /// The device with the app installed. Start does Android's part at boot: it installs the app
    /// found by reflection (resources, assets, the manifest's permissions, preferences under the
    /// data folder), makes its [Application] class through its (IntPtr, JniHandleOwnership)
    /// constructor, calls OnCreate and starts the activity marked MainLauncher. Every command
    /// returns the screen once the app is idle. One device runs in a process at a time.
    /// </summary>
    public sealed class Device : IDisposable
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);
        static readonly Regex PushData = new Regex("(\\S+?)=(\"([^\"]*)\"|(\\S*))");

        readonly string _dataDirectory;

        public Device(string dataDirectory)
        {
            _dataDirectory = Path.GetFullPath(dataDirectory);
        }

        public string Start()
        {
            var appName = typeof(Device).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppAssembly").Value;
            var app = Assembly.Load(new AssemblyName(appName));
            var appDirectory = AppContext.BaseDirectory;
            Directory.CreateDirectory(_dataDirectory);
            StandIn.LoadApp(app, appDirectory, _dataDirectory);
            StandIn.GrantManifestPermissions(Path.Combine(appDirectory, "Properties", "AndroidManifest.xml"));
            StandIn.StartUiThread();

            var applicationType = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcherType = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return Act(() =>
            {
                var application = (Application)Activator.CreateInstance(applicationType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, CultureInfo.InvariantCulture);
                application.OnCreate();
                var intent = new Intent(application, launcherType) { Action = "android.intent.action.MAIN" };
                intent.AddFlags(ActivityFlags.NewTask);
                application.StartActivity(intent);
            });
        }

        public string Screen() => Act(() => { });

        /// <summary>
        /// Taps the view with that id; "notification" taps the latest notification, and
        /// "notification:TITLE" its action button of that title.
        /// </summary>
        public string Tap(string id) => Act(() =>
        {
            if (id == "notification" || id.StartsWith("notification:", StringComparison.Ordinal))
            {
                TapNotification(id.Length > 13 ? id.Substring(13) : null);
                return;
            }
            StandIn.Touch(ScreenText.Find(id));
        });

        /// <summary>Types the text into the text box, in place of what it held.</summary>
        public string Type(string id, string text) => Act(() =>
        {
            var box = ScreenText.Find(id) as TextView ?? throw new DeviceException(id + " takes no text");
            if (!box.Enabled)
            {
                throw new DeviceException(id + " is disabled");
            }
            box.RequestFocus();
            box.Text = text;
            (box as EditText)?.SetSelection(text.Length);
        });

        /// <summary>The keyboard's Done key, pressed while typing in the text box.</summary>
        public string Done(string id) => Act(() =>
        {
            var box = ScreenText.Find(id) as TextView ?? throw new DeviceException(id + " takes no text");
            box.RequestFocus();
            box.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
        });

        /// <summary>
        /// Picks the item at position: a list row (a group of an expandable list opens or closes),
        /// a spinner item, a pager or tab page, a radio button of a group, a suggestion.
        /// </summary>
        public string Pick(string id, int position) => Act(() =>
        {
            var view = ScreenText.Find(id);
            switch (view)
            {
                case ExpandableListView expandable:
                    CheckPosition(id, position, expandable.ExpandableListAdapter?.GroupCount ?? 0);
                    if (!expandable.CollapseGroup(position))
                    {
                        expandable.ExpandGroup(position);
                    }
                    break;
                case ListView list:
                    CheckPosition(id, position, list.Adapter?.Count ?? 0);
                    list.PerformItemClick(list.GetChildAt(position), position, list.Adapter.GetItemId(position));
                    break;
                case AbsSpinner spinner:
                    CheckPosition(id, position, spinner.Adapter?.Count ?? 0);
                    spinner.SetSelection(position);
                    break;
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    CheckPosition(id, position, pager.Adapter?.Count ?? 0);
                    pager.SetCurrentItem(position, true);
                    break;
                case Google.Android.Material.Tabs.TabLayout tabs when tabs.ViewPager != null:
                    CheckPosition(id, position, tabs.ViewPager.Adapter?.Count ?? 0);
                    tabs.ViewPager.SetCurrentItem(position, true);
                    break;
                case TabHost host:
                    host.CurrentTab = position;
                    break;
                case RadioGroup group:
                    var buttons = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<RadioButton>().ToList();
                    CheckPosition(id, position, buttons.Count);
                    StandIn.Touch(buttons[position]);
                    break;
                case AutoCompleteTextView box:
                    CheckPosition(id, position, box.Adapter?.Count ?? 0);
                    box.Text = box.Adapter.GetItem(position)?.ToString();
                    break;
                default:
                    throw new DeviceException(id + " has nothing to pick");
            }
        });

        public string Check(string id, bool on) => Act(() =>
        {
            var button = ScreenText.Find(id) as CompoundButton ?? throw new DeviceException(id + " cannot be checked");
            if (button.Checked != on)
            {
                StandIn.Touch(button);
            }
        });

        /// <summary>
        /// Presses a button of the top dialog: positive, negative, neutral or its text; else the
        /// item of its list with that text or number, else a view in it showing that text.
        /// </summary>
        public string Dialog(string button) => Act(() =>
        {
            var dialog = ScreenText.TopDialog() ?? throw new DeviceException("no dialog is open");
            var alert = ScreenText.AlertOf(dialog);
            var which = new[] { "positive", "negative", "neutral" }.ToList().IndexOf(button.ToLowerInvariant());
            var pressed = alert == null ? null : which >= 0 ? alert.GetButton(-1 - which)
                : new[] { -1, -2, -3 }.Select(alert.GetButton).FirstOrDefault(b => b != null && string.Equals(b.Text, button, StringComparison.OrdinalIgnoreCase));
            if (pressed != null)
            {
                if (pressed.Enabled)
                {
                    pressed.PerformClick();
                }
                return;
            }
            var list = alert?.ListView;
            if (list != null && list.Adapter != null)
            {
                var items = Enumerable.Range(0, list.Adapter.Count).Select(i => list.Adapter.GetItem(i)?.ToString()).ToList();
                var position = int.TryParse(button, out var number) ? number : items.FindIndex(i => string.Equals(i, button, StringComparison.OrdinalIgnoreCase));
                if (position >= 0 && position < items.Count)
                {
                    list.PerformItemClick(null, position, position);
                    return;
                }
            }
            var view = ScreenText.DialogRoots(dialog).SelectMany(ScreenText.Visible).OfType<TextView>()
                .FirstOrDefault(t => string.Equals(t.Text, button, StringComparison.OrdinalIgnoreCase))
                ?? throw new DeviceException("the dialog has no " + button);
            StandIn.Touch(view);
        });

        /// <summary>
        /// Chooses the menu item with that id or title: of an open popup menu, of a toolbar on the
        /// screen, or of the options menu; "home" is the toolbar's navigation button.
        /// </summary>
        public string Menu(string id) => Act(() =>
        {
            var activity = StandIn.CurrentActivity ?? throw new DeviceException("no activity of the app is shown");
            foreach (var popup in StandIn.Popups.ToList())
            {
                var item = Find(popup.Menu, id);
                if (item != null)
                {
                    popup.Dismiss();
                    popup.MenuItemClickListener?.OnMenuItemClick(item);
                    return;
                }
            }
            var toolbars = ScreenText.Roots().SelectMany(ScreenText.Visible).OfType<AndroidX.AppCompat.Widget.Toolbar>().ToList();
            foreach (var toolbar in toolbars)
            {
                var item = Find(toolbar.Menu, id);
                if (item != null)
                {
                    if (item.IsEnabled && toolbar.MenuItemClickListener != null)
                    {
                        toolbar.MenuItemClickListener.OnMenuItemClick(item);
                    }
                    else if (item.IsEnabled)
                    {
                        StandIn.SelectOptionsItem(activity, item);
                    }
                    return;
                }
            }
            var option = Find(StandIn.OptionsMenu(activity), id);
            if (option != null)
            {
                if (option.IsEnabled)
                {
                    StandIn.SelectOptionsItem(activity, option);
                }
                return;
            }
            if (id == "home")
            {
                var navigation = toolbars.FirstOrDefault(t => t.NavigationIcon != null);
                if (navigation != null)
                {
                    navigation.OnNavigationClick();
                }
                else
                {
                    StandIn.SelectOptionsItem(activity, new MenuBuilder().Add(0, Android.Resource.Id.Home, 0, "home"));
                }
                return;
            }
            throw new DeviceException("no menu item " + id);
        });

        public string Back() => Act(StandIn.PressBack);

        /// <summary>Leaves the app with the Home key and comes back to it from the launcher.</summary>
        public string Away() => Act(StandIn.LeaveAndReturn);

        /// <summary>Sets the date picker with that id, or the picker of the top date dialog.</summary>
        public string Date(string id, DateTime date) => Act(() =>
        {
            var picker = ScreenText.TryFind(id) as DatePicker ?? (ScreenText.TopDialog() as DatePickerDialog)?.DatePicker
                ?? throw new DeviceException("no date picker " + id);
            picker.UpdateDate(date.Year, date.Month - 1, date.Day);
        });

        /// <summary>A push: a Firebase data message with these keys and values.</summary>
        public string Push(IDictionary<string, string> data) => Act(() => StandIn.DeliverMessage(data), false);

        /// <summary>A finger on the reader, recognised or not.</summary>
        public string Finger(bool recognised) => Act(() =>
        {
            if (!StandIn.TouchFingerprint(recognised))
            {
                throw new DeviceException("nothing asks for a fingerprint");
            }
        });

        /// <summary>
        /// The other app on the screen gives back the file, as a user choosing it there: a picker
        /// (asked directly or through a chooser) answers with the file's address, a camera with
        /// the photo as a bitmap in its "data" extra.
        /// </summary>
        public string Answer(string path) => Act(() =>
        {
            var outside = StandIn.OutsideIntent ?? throw new DeviceException("no other app is showing");
            var asked = outside.Extras?.GetParcelable(Intent.ExtraIntent) as Intent ?? outside;
            var file = new FileInfo(path);
            if (!file.Exists)
            {
                throw new DeviceException("no file " + path);
            }
            var data = new Intent();
            if (asked.Action == Intent.ActionGetContent)
            {
                data.SetData(Android.Net.Uri.FromFile(new Java.IO.File(file.FullName)));
            }
            else if (asked.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                data.PutExtra("data", Android.Graphics.BitmapFactory.DecodeFile(file.FullName));
            }
            else
            {
                throw new DeviceException("the other app takes no file");
            }
            StandIn.FinishOutside(Result.Ok, data);
        });

        /// <summary>Runs one command line as standard input gives it.</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts.Length > 0 ? parts[0] : string.Empty;
            var id = parts.Length > 1 ? parts[1] : null;
            var rest = parts.Length > 2 ? parts[2] : string.Empty;
            try
            {
                switch (command)
                {
                    case "screen":
                        return Screen();
                    case "tap" when id != null:
                        return Tap(id);
                    case "type" when id != null:
                        return Type(id, rest);
                    case "done" when id != null:
                        return Done(id);
                    case "pick" when id != null:
                        return Pick(id, int.Parse(rest, CultureInfo.InvariantCulture));
                    case "check" when id != null && (rest == "on" || rest == "off"):
                        return Check(id, rest == "on");
                    case "dialog" when id != null:
                        return Dialog(line.Trim().Substring(command.Length).Trim());
                    case "menu" when id != null:
                        return Menu(line.Trim().Substring(command.Length).Trim());
                    case "back":
                        return Back();
                    case "away":
                        return Away();
                    case "date" when id != null:
                        return Date(id, DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    case "push":
                        var data = PushData.Matches(line.Substring(command.Length)).ToDictionary(m => m.Groups[1].Value, m => m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
                        return Push(data);
                    case "finger" when id == "ok" || id == "fail":
                        return Finger(id == "ok");
                    case "answer" when id != null:
                        return Answer(line.Trim().Substring(command.Length).Trim());
                }
            }
            catch (FormatException e)
            {
                return "device: " + e.Message;
            }
            return "device: commands are screen, tap ID, type ID TEXT, done ID, pick ID POSITION, check ID on|off, dialog BUTTON, menu ID, back, away, "
                + "date ID yyyy-MM-dd, push KEY=VALUE ..., finger ok|fail, answer FILE, quit";
        }

        public void Dispose() => StandIn.StopUiThread();

        static void CheckPosition(string id, int position, int count)
        {
            if (position < 0 || position >= count)
            {
                throw new DeviceException(id + " has " + count + " items");
            }
        }

        static IMenuItem Find(IMenu menu, string id)
        {
            return Enumerable.Range(0, menu.Size()).Select(menu.GetItem).FirstOrDefault(item => StandIn.ResourceName(item.ItemId) == id
                || string.Equals(item.TitleFormatted?.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        static void TapNotification(string action)
        {
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            (int Id, Notification Notification) posted;
            lock (StandIn.Notifications)
            {
                lock (manager.Active)
                {
                    posted = StandIn.Notifications.LastOrDefault(n => manager.Active.TryGetValue(n.Id, out var active) && active == n.Notification);
                }
            }
            if (posted.Notification == null)
            {
                throw new DeviceException("no notification is showing");
            }
            if (action == null)
            {
                if (posted.Notification.Flags.HasFlag(NotificationFlags.AutoCancel))
                {
                    manager.Cancel(posted.Id);
                }
                posted.Notification.ContentIntent?.Send();
                return;
            }
            var button = posted.Notification.Actions?.FirstOrDefault(a => string.Equals(a.Title, action, StringComparison.OrdinalIgnoreCase))
                ?? throw new DeviceException("the notification has no " + action);
            button.ActionIntent?.Send();
        }

        /// <summary>
        /// Runs the action (on the UI thread unless told otherwise), waits until the app is idle
        /// and gives the screen, then what was shown besides it since the last command.
        /// </summary>
        string Act(Action action, bool onUiThread = true)
        {
            var notes = new List<string>();
            try
            {
                if (onUiThread)
                {
                    StandIn.RunOnUiThread(action);
                }
                else
                {
                    action();
                }
            }
            catch (DeviceException e)
            {
                notes.Add("device: " + e.Message);
            }
            catch (InvalidOperationException e) when (!onUiThread)
            {
                notes.Add("device: " + e.Message);
            }
            catch (Exception e)
            {
                StandIn.Crashed(e);
            }
            if (!StandIn.WaitUntilIdle(IdleTimeout))
            {
                notes.Add("device: the app is still busy after " + IdleTimeout.TotalSeconds + " s");
            }
            var screen = StandIn.RunOnUiThread(ScreenText.Print);
            var lines = StandIn.TakeLog().Concat(notes);
            return screen + string.Concat(lines.Select(l => l + Environment.NewLine));
        }
    }

    /// <summary>A command the device cannot carry out on this screen.</summary>
    internal sealed class DeviceException : Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }
}
