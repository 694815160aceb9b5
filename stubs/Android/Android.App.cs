// Stand-in for the Android platform (Mono.Android): the application, activities, services,
// dialogs, the framework fragments, notifications, pending intents and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool Exported { get; set; }

        public string Label { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Application _current;

        public Application() : base(null)
        {
            _current = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _current = this;
        }

        /// <summary>The application object of this process.</summary>
        public static Context Context => _current;

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    public class Service : ContextWrapper
    {
        public Service() : base(null)
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    /// <summary>
    /// An activity with its window, intent, result and framework fragment manager. The lifecycle
    /// methods are called by the activity manager of the device.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        Window _window;
        FragmentManager _fragmentManager;
        string _title;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Application Application => Application.Context as Application;

        public virtual View CurrentFocus => Window.CurrentFocus;

        public virtual FragmentManager FragmentManager => _fragmentManager ??= new FragmentManagerImpl(this);

        public virtual Intent Intent { get; set; }

        public virtual bool IsFinishing { get; private set; }

        public virtual LayoutInflater LayoutInflater => Window.LayoutInflater;

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnTitleChanged(value == null ? null : new Java.Lang.String(value), default(Color));
            }
        }

        public virtual Window Window => _window ??= new Window(this);

        public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        /// <summary>The code and data given to SetResult, for the activity that asked.</summary>
        internal Result ResultCode { get; private set; }

        internal Intent ResultData { get; private set; }

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        /// <summary>
        /// The state its fragments are moved to: 1 created, 2 view made, 3 started, 4 resumed.
        /// </summary>
        internal int FragmentState { get; private set; }

        public virtual void Finish()
        {
            IsFinishing = true;
            StandIn.FinishActivity(this);
        }

        public virtual void SetResult(Result resultCode) => SetResult(resultCode, null);

        public virtual void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => StandIn.StartActivity(this, intent, requestCode, null);

        public void RunOnUiThread(Action action)
        {
            // Where no SynchronizationContext existed when the activity was built, this stub runs
            // the action at once on whatever thread calls it. Android instead always posts it to
            // the main thread's queue when the caller is off that thread.
            if (_uiContext == null || SynchronizationContext.Current == _uiContext)
            {
                action();
            }
            else
            {
                _uiContext.Post(state => action(), null);
            }
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Color color)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            DispatchFragmentState(1);
        }

        internal void PerformStart()
        {
            OnStart();
            DispatchFragmentState(3);
        }

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            OnResume();
            DispatchFragmentState(4);
            PerformPostResume();
        }

        internal void PerformPause()
        {
            DispatchFragmentState(3);
            OnPause();
        }

        internal void PerformStop()
        {
            DispatchFragmentState(2);
            OnStop();
        }

        internal void PerformDestroy()
        {
            DispatchFragmentState(0);
            OnDestroy();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal virtual void DispatchFragmentState(int state)
        {
            FragmentState = state;
            (_fragmentManager as FragmentManagerImpl)?.DispatchState(state);
        }

        internal virtual void PerformPostResume()
        {
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window _window;
        bool _cancelable = true;

        public Dialog(Context context) : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
        }

        public Context Context { get; }

        public virtual bool IsShowing { get; private set; }

        public virtual Window Window => _window ??= new Window(Context);

        internal int ThemeResId { get; }

        internal string Title { get; private set; }

        internal bool Cancelable => _cancelable;

        internal bool CanceledOnTouchOutside { get; private set; }

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public event EventHandler ShowEvent;

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(Window.LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetTitle(string title) => Title = title;

        public virtual void SetTitle(int titleId) => SetTitle(Context.GetString(titleId));

        public virtual void SetCancelable(bool flag) => _cancelable = flag;

        public virtual void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public bool RequestWindowFeature(int featureId) => Window.RequestFeature((WindowFeatures)featureId);

        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                StandIn.Dialogs.Add(this);
                ShowEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                StandIn.Dialogs.Remove(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void Cancel()
        {
            // The cancel handlers run on every call here, even when the dialog is not showing.
            // Android's Dialog.cancel sends its cancel message only once per dialog before
            // dismissing.
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    /// <summary>
    /// What an alert dialog shows: message, view, buttons and a single-choice list. A button
    /// click calls its handler with the button's number and dismisses the dialog.
    /// </summary>
    internal sealed class AlertController
    {
        readonly Dialog _dialog;
        readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        public AlertController(Dialog dialog)
        {
            _dialog = dialog;
        }

        public string Message { get; set; }

        public View View { get; set; }

        public ListView ListView { get; private set; }

        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(_dialog.Context) { Text = text };
            button.Click += (sender, e) =>
            {
                handler?.Invoke(_dialog, new DialogClickEventArgs(whichButton));
                _dialog.Dismiss();
            };
            _buttons[whichButton] = button;
        }

        public void SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
        {
            ListView = new ListView(_dialog.Context);
            ListView.Adapter = new ArrayAdapter<string>(_dialog.Context, Android.Resource.Layout.SimpleListItemSingleChoice, items);
            // The checked item is only scrolled to here and is never marked as checked. Android's
            // alert list also calls setItemChecked, so the radio button of that row starts
            // selected.
            ListView.SetSelection(checkedItem);
            ListView.ItemClick += (sender, e) => handler?.Invoke(_dialog, new DialogClickEventArgs(e.Position));
        }

        /// <summary>What a builder collects, applied to the dialog it creates.</summary>
        internal sealed class AlertParams
        {
            readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

            public AlertParams(Context context)
            {
                Context = context;
            }

            public Context Context { get; }

            public bool Cancelable { get; set; } = true;

            public string Title { get; set; }

            public string Message { get; set; }

            public View View { get; set; }

            public string[] Items { get; set; }

            public int CheckedItem { get; set; }

            public EventHandler<DialogClickEventArgs> ItemHandler { get; set; }

            public void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons.RemoveAll(b => b.Which == (int)which);
                _buttons.Add(((int)which, text, handler));
            }

            public static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener)
            {
                return (sender, e) => listener?.OnClick((IDialogInterface)sender, e.Which);
            }

            public void Apply(Dialog dialog, AlertController alert)
            {
                if (Title != null)
                {
                    dialog.SetTitle(Title);
                }
                alert.Message = Message;
                alert.View = View;
                foreach (var button in _buttons)
                {
                    alert.SetButton(button.Which, button.Text, button.Handler);
                }
                if (Items != null)
                {
                    alert.SetSingleChoiceItems(Items, CheckedItem, ItemHandler);
                }
                dialog.SetCancelable(Cancelable);
            }
        }
    }

    public class AlertDialog : Dialog
    {
        internal readonly AlertController Alert;

        protected internal AlertDialog(Context context) : this(context, 0)
        {
        }

        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new AlertController(this);
        }

        public ListView ListView => Alert.ListView;

        public Button GetButton(int whichButton) => Alert.GetButton(whichButton);

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(whichButton, text, handler);

        public void SetMessage(string message) => Alert.Message = message;

        public void SetView(View view) => Alert.View = view;

        public class Builder : Java.Lang.Object
        {
            readonly AlertController.AlertParams _params;
            readonly int _themeResId;

            public Builder(Context context) : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                _params = new AlertController.AlertParams(context);
                _themeResId = themeResId;
            }

            public Context Context => _params.Context;

            public virtual AlertDialog Create()
            {
                var dialog = new AlertDialog(_params.Context, _themeResId);
                _params.Apply(dialog, dialog.Alert);
                return dialog;
            }

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            public virtual Builder SetCancelable(bool cancelable) => Set(() => _params.Cancelable = cancelable);

            public virtual Builder SetTitle(string title) => Set(() => _params.Title = title);

            public virtual Builder SetTitle(int titleId) => SetTitle(_params.Context.GetString(titleId));

            public virtual Builder SetMessage(string message) => Set(() => _params.Message = message);

            public virtual Builder SetMessage(int messageId) => SetMessage(_params.Context.GetString(messageId));

            public virtual Builder SetView(View view) => Set(() => _params.View = view);

            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Positive, text, handler));

            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_params.Context.GetString(textId), handler);

            public virtual Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, AlertController.AlertParams.Wrap(listener));

            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Negative, text, handler));

            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_params.Context.GetString(textId), handler);

            public virtual Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, AlertController.AlertParams.Wrap(listener));

            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Neutral, text, handler));

            public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_params.Context.GetString(textId), handler);

            public virtual Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                return Set(() =>
                {
                    _params.Items = items;
                    _params.CheckedItem = checkedItem;
                    _params.ItemHandler = handler;
                });
            }

            public virtual Builder SetSingleChoiceItems(string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) => SetSingleChoiceItems(items, checkedItem, AlertController.AlertParams.Wrap(listener));

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public ProgressDialog(Context context, int theme) : base(context, theme)
        {
        }

        public bool Indeterminate { get; set; }

        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetCancelable(cancelable);
            dialog.Show();
            return dialog;
        }
    }

    /// <summary>
    /// Shows a date picker; OK reports the picker's date to the callback, with the picker as
    /// sender.
    /// </summary>
    public class DatePickerDialog : AlertDialog, DatePicker.IOnDateChangedListener
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : this(context, 0, callBack, year, monthOfYear, dayOfMonth)
        {
        }

        public DatePickerDialog(Context context, int theme, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context, theme)
        {
            DatePicker = new DatePicker(context);
            DatePicker.Init(year, monthOfYear, dayOfMonth, this);
            SetView(DatePicker);
            // The button texts are fixed English strings in this stub. Android takes them from the
            // platform's localized resources.
            SetButton((int)DialogButtonType.Positive, "OK", (sender, e) =>
                callBack?.Invoke(DatePicker, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public virtual DatePicker DatePicker { get; }

        public virtual void OnDateChanged(DatePicker view, int year, int month, int dayOfMonth)
        {
        }

        public virtual void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }

            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly TimePicker _timePicker;

        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : this(context, 0, callBack, hourOfDay, minute, is24HourView)
        {
        }

        public TimePickerDialog(Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : base(context, themeResId)
        {
            _timePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            _timePicker.SetIs24HourView(is24HourView);
            SetView(_timePicker);
            SetButton((int)DialogButtonType.Positive, "OK", (sender, e) =>
                callBack?.Invoke(_timePicker, new TimeSetEventArgs(_timePicker.Hour, _timePicker.Minute)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            _timePicker.Hour = hourOfDay;
            _timePicker.Minute = minuteOfHour;
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }

    /// <summary>
    /// A framework fragment. Its manager calls its lifecycle methods as it moves it with its
    /// activity.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public Activity Activity { get; internal set; }

        public virtual Bundle Arguments { get; set; }

        public FragmentManager FragmentManager { get; internal set; }

        public bool IsAdded => FragmentManager != null;

        public string Tag { get; internal set; }

        public virtual View View { get; internal set; }

        /// <summary>0 none, 1 created, 2 view made, 3 started, 4 resumed.</summary>
        internal int State { get; set; }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroy()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnStop()
        {
        }

        internal virtual void PerformCreateView()
        {
            View = OnCreateView(Activity.LayoutInflater, null, null);
        }

        internal virtual void PerformStart() => OnStart();

        internal virtual void PerformDestroyView() => View = null;
    }

    /// <summary>
    /// A fragment shown in the dialog it makes; closing the dialog removes the fragment.
    /// </summary>
    public class DialogFragment : Fragment
    {
        bool _viewDestroyed;

        public DialogFragment()
        {
        }

        public Dialog Dialog { get; internal set; }

        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        internal override void PerformCreateView()
        {
            _viewDestroyed = false;
            var dialog = OnCreateDialog(null);
            Dialog = dialog;
            dialog.DismissEvent += (sender, e) =>
            {
                if (!_viewDestroyed)
                {
                    FragmentManager?.BeginTransaction().Remove(this).Commit();
                }
            };
            View = OnCreateView(LayoutInflater.From(dialog.Context), null, null);
            if (View != null)
            {
                dialog.SetContentView(View);
            }
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            Dialog?.Show();
        }

        internal override void PerformDestroyView()
        {
            _viewDestroyed = true;
            Dialog?.Dismiss();
            Dialog = null;
            base.PerformDestroyView();
        }
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract FragmentTransaction BeginTransaction();

        public abstract Fragment FindFragmentByTag(string tag);
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(Fragment fragment, string tag);

        public abstract FragmentTransaction Remove(Fragment fragment);

        public abstract int Commit();
    }

    /// <summary>
    /// The fragments of one activity, moved with it through its states. A commit runs on the UI
    /// thread's next turn (or when the activity starts), adding and removing in order.
    /// </summary>
    internal sealed class FragmentManagerImpl : FragmentManager
    {
        readonly Activity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<List<Action>> _pending = new List<List<Action>>();
        int _lastCommit;
        int _state;

        public FragmentManagerImpl(Activity activity)
        {
            _activity = activity;
            _state = activity.FragmentState;
        }

        public IReadOnlyList<Fragment> Fragments => _added;

        public override FragmentTransaction BeginTransaction() => new Transaction(this);

        public override Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        internal void DispatchState(int state)
        {
            _state = state;
            ExecutePending();
            foreach (var fragment in _added.ToList())
            {
                MoveToState(fragment, state);
            }
        }

        void ExecutePending()
        {
            while (_pending.Count > 0)
            {
                var ops = _pending[0];
                _pending.RemoveAt(0);
                ops.ForEach(op => op());
            }
        }

        void MoveToState(Fragment fragment, int target)
        {
            while (fragment.State < target)
            {
                switch (fragment.State)
                {
                    case 0:
                        fragment.OnAttach(_activity);
                        // The fragment always receives a null saved state here. Android passes the
                        // saved Bundle when the fragment is recreated after its state was saved.
                        fragment.OnCreate(null);
                        break;
                    case 1:
                        fragment.PerformCreateView();
                        break;
                    case 2:
                        fragment.PerformStart();
                        break;
                    case 3:
                        fragment.OnResume();
                        break;
                }
                fragment.State++;
            }
            while (fragment.State > target)
            {
                switch (fragment.State)
                {
                    case 4:
                        fragment.OnPause();
                        break;
                    case 3:
                        fragment.OnStop();
                        break;
                    case 2:
                        fragment.PerformDestroyView();
                        break;
                    case 1:
                        fragment.OnDestroy();
                        break;
                }
                fragment.State--;
            }
        }

        sealed class Transaction : FragmentTransaction
        {
            readonly FragmentManagerImpl _manager;
            readonly List<Action> _ops = new List<Action>();

            public Transaction(FragmentManagerImpl manager)
            {
                _manager = manager;
            }

            public override FragmentTransaction Add(Fragment fragment, string tag)
            {
                _ops.Add(() =>
                {
                    fragment.Tag = tag;
                    fragment.Activity = _manager._activity;
                    fragment.FragmentManager = _manager;
                    // Adding a fragment that is already in the list puts it in twice in this stub.
                    // Android throws an IllegalStateException for a fragment that is already
                    // added.
                    _manager._added.Add(fragment);
                    _manager.MoveToState(fragment, _manager._state);
                });
                return this;
            }

            public override FragmentTransaction Remove(Fragment fragment)
            {
                _ops.Add(() =>
                {
                    if (_manager._added.Contains(fragment))
                    {
                        _manager.MoveToState(fragment, 0);
                        _manager._added.Remove(fragment);
                        fragment.FragmentManager = null;
                    }
                });
                return this;
            }

            public override int Commit()
            {
                // This stub accepts a commit at any time and any number of times. Android throws
                // an IllegalStateException for a second commit of the same transaction, and for a
                // commit made after the activity has saved its state.
                _manager._pending.Add(_ops);
                StandIn.Post(_manager.ExecutePending);
                // This stub returns a number that rises with each commit. Android returns the back
                // stack entry id only when addToBackStack was called, and a negative number
                // otherwise.
                return ++_manager._lastCommit;
            }
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16
    }

    /// <summary>
    /// A built notification; title and text sit in the extras under android.title and
    /// android.text, as on Android.
    /// </summary>
    public class Notification : Java.Lang.Object
    {
        public const string ExtraBigText = "android.bigText";
        public const string ExtraText = "android.text";
        public const string ExtraTitle = "android.title";

        public Notification()
        {
        }

        public Action[] Actions { get; set; }

        public string ChannelId { get; set; }

        public int Color { get; set; }

        public PendingIntent ContentIntent { get; set; }

        public Bundle Extras { get; set; } = new Bundle();

        public NotificationFlags Flags { get; set; }

        public int Icon { get; set; }

        public Net.Uri Sound { get; set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public PendingIntent ActionIntent { get; }

            public int Icon { get; }

            public string Title { get; }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }
    }

    /// <summary>
    /// Keeps the posted notifications by id and the channels by id.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal readonly Dictionary<int, Notification> Active = new Dictionary<int, Notification>();
        internal readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        public virtual void Cancel(int id)
        {
            lock (Active)
            {
                Active.Remove(id);
            }
        }

        public virtual void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels)
            {
                // This stub replaces the whole channel stored under an existing id. Android keeps
                // an existing channel's importance and changes only its name and description on a
                // repeat call.
                Channels[channel.Id] = channel;
            }
        }

        public virtual void Notify(int id, Notification notification)
        {
            lock (Active)
            {
                // The notification is kept and reported here whatever ChannelId holds. On Android
                // 8 and later, an app targeting that level has a notification on a channel that
                // was never created dropped instead of shown.
                Active[id] = notification;
            }
            StandIn.Notified(id, notification);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 67108864,
        UpdateCurrent = 134217728,
        CancelCurrent = 268435456,
        NoCreate = 536870912,
        OneShot = 1073741824
    }

    /// <summary>
    /// An intent to start an activity or send a broadcast later, from the context it was made
    /// with.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;
        readonly Intent _intent;
        readonly bool _broadcast;

        PendingIntent(Context context, Intent intent, bool broadcast)
        {
            _context = context;
            _intent = intent;
            _broadcast = broadcast;
        }

        /// <summary>
        /// This stub ignores both requestCode and flags and always makes a new object. On Android
        /// they decide whether an existing matching pending intent is reused, updated
        /// (UpdateCurrent) or cancelled first. They also decide whether null is returned when none
        /// exists (NoCreate).
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, true);

        public void Send()
        {
            if (_broadcast)
            {
                _context.SendBroadcast(_intent);
            }
            else
            {
                _context.StartActivity(_intent);
            }
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>The framework's own resource ids.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Tabcontent = 16908305;
            public const int Tabs = 16908307;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}
