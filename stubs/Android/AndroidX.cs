// Stand-in for the Android platform (AndroidX bindings): AppCompat activity, action bar, dialogs,
// toolbar and popup menu; Core compat helpers, notifications and fingerprint; fragments; view
// pager; local broadcasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity()
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManagerImpl _supportFragmentManager;

        public FragmentActivity()
        {
        }

        public virtual FragmentManager SupportFragmentManager => _supportFragmentManager ??= new FragmentManagerImpl(this, null);

        /// <summary>Pops the fragment back stack; with nothing on it, the activity goes.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        protected virtual void OnResumeFragments()
        {
        }

        internal override void DispatchFragmentState(int state)
        {
            base.DispatchFragmentState(state);
            _supportFragmentManager?.DispatchState(state);
        }

        internal override void PerformPostResume() => OnResumeFragments();
    }

    /// <summary>
    /// A fragment with its host activity, arguments and managers. Its manager calls its
    /// lifecycle methods as it moves it with its host; its children follow it.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        FragmentManagerImpl _childFragmentManager;

        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        public virtual Bundle Arguments { get; set; }

        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManagerImpl(Activity, this);

        public virtual Context Context => Activity;

        public FragmentManager FragmentManager { get; internal set; }

        public virtual bool HasOptionsMenu { get; set; }

        public bool IsAdded => FragmentManager != null;

        public Fragment ParentFragment { get; internal set; }

        public virtual Resources Resources => Context.Resources;

        public string Tag { get; internal set; }

        public virtual View View { get; internal set; }

        internal int ContainerId { get; set; }

        /// <summary>The view group its view goes in when not found by ContainerId (a pager's page).</summary>
        internal ViewGroup ContainerView { get; set; }

        /// <summary>0 none, 1 created, 2 view made, 3 started, 4 resumed.</summary>
        internal int State { get; set; }

        internal FragmentManagerImpl ChildManager => _childFragmentManager;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnPause()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Answers at once with what is granted now; asking the user is the device's part.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Context.CheckSelfPermission(p)).ToArray());
        }

        public virtual void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>The result comes back to this fragment's OnActivityResult.</summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StandIn.StartActivity(Activity, intent, requestCode, this);

        internal virtual void PerformCreateView(ViewGroup container)
        {
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null)
            {
                if (View.Parent == null)
                {
                    container?.AddView(View);
                }
                OnViewCreated(View, null);
            }
        }

        internal virtual void PerformStart() => OnStart();

        internal virtual void PerformDestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }
    }

    /// <summary>
    /// A fragment shown in the dialog it makes (OnCreateDialog, with OnCreateView's view as its
    /// content); the dialog shows while the fragment is started, and closing it removes the fragment.
    /// </summary>
    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;

        bool _dismissed;
        bool _viewDestroyed;

        public DialogFragment()
        {
        }

        public virtual bool Cancelable { get; set; } = true;

        public virtual Android.App.Dialog Dialog { get; internal set; }

        public virtual bool ShowsDialog { get; set; } = true;

        public virtual int Style { get; private set; }

        public virtual int Theme { get; private set; }

        public virtual void Dismiss()
        {
            if (_dismissed)
            {
                return;
            }
            _dismissed = true;
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity, Theme);

        /// <summary>The dialog was dismissed: the fragment goes too, unless its view is being destroyed.</summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
            {
                Dismiss();
            }
        }

        public virtual void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        internal override void PerformCreateView(ViewGroup container)
        {
            if (!ShowsDialog)
            {
                base.PerformCreateView(container);
                return;
            }
            _viewDestroyed = false;
            var dialog = OnCreateDialog(null);
            Dialog = dialog;
            if (Style == StyleNoTitle)
            {
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            }
            dialog.SetCancelable(Cancelable);
            dialog.DismissEvent += (sender, e) => OnDismiss(dialog);
            View = OnCreateView(LayoutInflater.From(dialog.Context), null, null);
            if (View != null)
            {
                dialog.SetContentView(View);
                OnViewCreated(View, null);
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
            OnDestroyView();
            Dialog?.Dismiss();
            Dialog = null;
            View = null;
        }
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract int BackStackEntryCount { get; }

        public abstract IList<Fragment> Fragments { get; }

        public abstract FragmentTransaction BeginTransaction();

        public abstract Fragment FindFragmentById(int id);

        public abstract Fragment FindFragmentByTag(string tag);

        public abstract bool PopBackStackImmediate();

        public abstract void PopBackStack();
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(Fragment fragment, string tag);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);

        public abstract FragmentTransaction AddToBackStack(string name);

        public abstract FragmentTransaction Remove(Fragment fragment);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);

        public abstract int Commit();

        public abstract int CommitAllowingStateLoss();
    }

    /// <summary>
    /// The fragments added to an activity or to a parent fragment, moved with their host through
    /// its states. A commit runs on the UI thread's next turn (or when the host moves); one put on
    /// the back stack keeps the fragments it removes created, and is undone, last step first, by
    /// popping it.
    /// </summary>
    internal sealed class FragmentManagerImpl : FragmentManager
    {
        readonly FragmentActivity _activity;
        readonly Fragment _parent;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<List<(Action Do, Action Undo)>> _backStack = new List<List<(Action, Action)>>();
        readonly List<Transaction> _pending = new List<Transaction>();
        int _lastCommit;
        int _state;

        public FragmentManagerImpl(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            _parent = parent;
            _state = parent?.State ?? activity?.FragmentState ?? 0;
        }

        public override int BackStackEntryCount => _backStack.Count;

        public override IList<Fragment> Fragments => _added.ToList();

        public override FragmentTransaction BeginTransaction() => new Transaction(this);

        public override Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id && id != 0);

        public override Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        public override void PopBackStack() => StandIn.Post(() => PopBackStackImmediate());

        public override bool PopBackStackImmediate()
        {
            ExecutePending();
            if (_backStack.Count == 0)
            {
                return false;
            }
            var steps = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = steps.Count - 1; i >= 0; i--)
            {
                steps[i].Undo();
            }
            return true;
        }

        internal void DispatchState(int state)
        {
            _state = state;
            if (state > 0)
            {
                ExecutePending();
            }
            foreach (var fragment in _added.ToList())
            {
                MoveToState(fragment, state);
            }
        }

        /// <summary>Adds a pager's page at once, its view going into the pager.</summary>
        internal void AddPage(Fragment fragment, ViewGroup pager)
        {
            if (!_added.Contains(fragment))
            {
                fragment.ContainerView = pager;
                Attach(fragment, pager.Id, null);
            }
        }

        internal void RemovePage(Fragment fragment) => Detach(fragment, 0);

        void ExecutePending()
        {
            while (_pending.Count > 0)
            {
                var transaction = _pending[0];
                _pending.RemoveAt(0);
                transaction.Run();
            }
        }

        void Attach(Fragment fragment, int containerId, string tag)
        {
            fragment.Activity = _activity ?? _parent?.Activity;
            fragment.ParentFragment = _parent;
            fragment.FragmentManager = this;
            fragment.ContainerId = containerId;
            fragment.Tag = tag;
            _added.Add(fragment);
            MoveToState(fragment, _state);
        }

        void Detach(Fragment fragment, int state)
        {
            if (_added.Contains(fragment))
            {
                MoveToState(fragment, state);
                _added.Remove(fragment);
                fragment.FragmentManager = null;
            }
        }

        void MoveToState(Fragment fragment, int target)
        {
            while (fragment.State < target)
            {
                switch (fragment.State)
                {
                    case 0:
                        fragment.OnAttach(fragment.Context);
                        fragment.OnCreate(null);
                        break;
                    case 1:
                        fragment.PerformCreateView(FindContainer(fragment));
                        break;
                    case 2:
                        fragment.PerformStart();
                        break;
                    case 3:
                        fragment.OnResume();
                        break;
                }
                fragment.State++;
                fragment.ChildManager?.DispatchState(fragment.State);
            }
            while (fragment.State > target)
            {
                fragment.ChildManager?.DispatchState(fragment.State - 1);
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

        ViewGroup FindContainer(Fragment fragment)
        {
            if (fragment.ContainerView != null || fragment.ContainerId == 0)
            {
                return fragment.ContainerView;
            }
            var host = _parent != null ? _parent.View : _activity?.Window.DecorView;
            return host?.FindViewById(fragment.ContainerId) as ViewGroup
                ?? throw new IllegalStateException("No view found for id 0x" + fragment.ContainerId.ToString("x") + " for fragment " + fragment.GetType().Name);
        }

        sealed class Transaction : FragmentTransaction
        {
            readonly FragmentManagerImpl _manager;
            readonly List<(Action Do, Action Undo)> _steps = new List<(Action, Action)>();
            bool _addToBackStack;

            public Transaction(FragmentManagerImpl manager)
            {
                _manager = manager;
            }

            /// <summary>What a fragment this removes is kept as: created when the step can be undone.</summary>
            int KeptState => _addToBackStack ? 1 : 0;

            public override FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

            public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

            public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
            {
                _steps.Add((() => _manager.Attach(fragment, containerViewId, tag), () => _manager.Detach(fragment, 0)));
                return this;
            }

            public override FragmentTransaction AddToBackStack(string name)
            {
                _addToBackStack = true;
                return this;
            }

            public override FragmentTransaction Remove(Fragment fragment)
            {
                var containerId = fragment.ContainerId;
                var tag = fragment.Tag;
                _steps.Add((() => _manager.Detach(fragment, KeptState), () => _manager.Attach(fragment, containerId, tag)));
                return this;
            }

            public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

            public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
            {
                var replaced = new List<Fragment>();
                _steps.Add((() =>
                {
                    replaced.AddRange(_manager._added.Where(f => f.ContainerId == containerViewId && f != fragment));
                    replaced.ForEach(f => _manager.Detach(f, KeptState));
                    _manager.Attach(fragment, containerViewId, tag);
                }, () =>
                {
                    _manager.Detach(fragment, 0);
                    replaced.ForEach(f => _manager.Attach(f, containerViewId, f.Tag));
                    replaced.Clear();
                }));
                return this;
            }

            /// <summary>
            /// Commit here never checks whether the host's state has been saved. In AndroidX, a
            /// commit made after that throws IllegalStateException. The number returned here is a
            /// running count and is always positive, even without AddToBackStack; AndroidX returns
            /// the back stack entry's id only when the transaction was added to the back stack, and
            /// a negative number otherwise.
            /// </summary>
            public override int Commit()
            {
                _manager._pending.Add(this);
                StandIn.Post(_manager.ExecutePending);
                return ++_manager._lastCommit;
            }

            /// <summary>
            /// Since Commit never throws on saved state here, this behaves exactly like Commit. In
            /// AndroidX, this is the commit that tolerates being made after state is saved.
            /// </summary>
            public override int CommitAllowingStateLoss() => Commit();

            internal void Run()
            {
                _steps.ForEach(step => step.Do());
                if (_addToBackStack)
                {
                    _manager._backStack.Add(_steps);
                }
            }
        }
    }

    /// <summary>
    /// Pages made of fragments, which the pager adds to the manager it was given; a page's view
    /// goes into the pager.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : ViewPager.Widget.PagerAdapter
    {
        public FragmentStatePagerAdapter(FragmentManager fm)
        {
            FragmentManager = fm;
        }

        internal FragmentManager FragmentManager { get; }

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// The fragment is added to the manager at once, with no transaction, and no saved state is
        /// kept. When a page is destroyed and later made again, GetItem gives a fresh fragment.
        /// AndroidX's FragmentStatePagerAdapter saves each removed page's state and restores it
        /// when the page is made again.
        /// </summary>
        internal override object InstantiatePage(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            ((FragmentManagerImpl)FragmentManager).AddPage(fragment, container);
            return fragment;
        }

        internal override void DestroyPage(ViewGroup container, int position, object page) => ((FragmentManagerImpl)FragmentManager).RemovePage((Fragment)page);

        internal override View PageView(object page) => ((Fragment)page).View;
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();

        public abstract int Count { get; }

        public virtual ICharSequence GetPageTitleFormatted(int position) => null;

        public virtual void NotifyDataSetChanged() => _observers.ToList().ForEach(o => o.OnChanged());

        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);

        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);

        /// <summary>Makes the page at position in the pager.</summary>
        internal virtual object InstantiatePage(ViewGroup container, int position) => null;

        internal virtual void DestroyPage(ViewGroup container, int position, object page)
        {
        }

        internal virtual View PageView(object page) => page as View;
    }

    /// <summary>
    /// The current page of its adapter. The pages within OffscreenPageLimit of it are made on the
    /// UI thread's next turn, as a layout pass makes them, and the others destroyed; a change of
    /// page is told to the listeners. Once laid out (a turn after it was made), the pager makes a
    /// new adapter's pages at once, as Android's setAdapter does after the first layout.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        readonly Dictionary<int, object> _pages = new Dictionary<int, object>();
        PagerAdapter _adapter;
        PagerObserver _observer;
        int _currentItem;
        bool _populatePending;
        bool _laidOut;

        public ViewPager(Context context) : base(context)
        {
            Post(() => _laidOut = true);
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Post(() => _laidOut = true);
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    _adapter.UnregisterDataSetObserver(_observer);
                    foreach (var page in _pages)
                    {
                        _adapter.DestroyPage(this, page.Key, page.Value);
                    }
                    _pages.Clear();
                }
                _adapter = value;
                _currentItem = 0;
                if (value != null)
                {
                    value.RegisterDataSetObserver(_observer ??= new PagerObserver(this));
                    if (_laidOut)
                    {
                        Populate();
                    }
                    else
                    {
                        RequestPopulate();
                    }
                }
            }
        }

        public virtual int CurrentItem
        {
            get { return _currentItem; }
            set { SetCurrentItem(value, true); }
        }

        public virtual int OffscreenPageLimit { get; set; } = 1;

        /// <summary>The view of the current page, once made.</summary>
        internal View CurrentPageView => _adapter != null && _pages.TryGetValue(_currentItem, out var page) ? _adapter.PageView(page) : null;

        public virtual void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public virtual void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        /// <summary>
        /// smoothScroll is ignored, and OnPageScrolled and OnPageScrollStateChanged are never
        /// called here. The real pager reports scroll progress and scroll state to its listeners as
        /// it moves between pages.
        /// </summary>
        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
            {
                return;
            }
            item = System.Math.Max(0, System.Math.Min(item, _adapter.Count - 1));
            if (item == _currentItem)
            {
                return;
            }
            _currentItem = item;
            RequestPopulate();
            _listeners.ToList().ForEach(l => l.OnPageSelected(item));
        }

        void RequestPopulate()
        {
            if (_populatePending)
            {
                return;
            }
            _populatePending = true;
            Post(() =>
            {
                _populatePending = false;
                Populate();
            });
        }

        void Populate()
        {
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.Count;
            var limit = System.Math.Max(1, OffscreenPageLimit);
            foreach (var position in _pages.Keys.ToList())
            {
                if (position >= count || System.Math.Abs(position - _currentItem) > limit)
                {
                    _adapter.DestroyPage(this, position, _pages[position]);
                    _pages.Remove(position);
                }
            }
            for (var i = System.Math.Max(0, _currentItem - limit); i <= System.Math.Min(count - 1, _currentItem + limit); i++)
            {
                if (!_pages.ContainsKey(i))
                {
                    _pages[i] = _adapter.InstantiatePage(this, i);
                }
            }
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        sealed class PagerObserver : Android.Database.DataSetObserver
        {
            readonly ViewPager _pager;

            public PagerObserver(ViewPager pager)
            {
                _pager = pager;
            }

            public override void OnChanged() => _pager.RequestPopulate();
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.AppCompat.Widget;

    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract bool IsShowing { get; }

        public abstract string Title { get; set; }

        public abstract void Hide();

        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);

        public abstract void Show();
    }

    /// <summary>The action bar an activity gets from its toolbar.</summary>
    internal sealed class ToolbarActionBar : ActionBar
    {
        readonly Toolbar _toolbar;

        internal Toolbar Toolbar => _toolbar;

        public ToolbarActionBar(Toolbar toolbar, string title)
        {
            _toolbar = toolbar;
            _toolbar.Title = title;
        }

        public override bool IsShowing => _toolbar.Visibility == ViewStates.Visible;

        public override string Title
        {
            get { return _toolbar.Title; }
            set { _toolbar.Title = value; }
        }

        internal bool HomeAsUp { get; private set; }

        public override void Hide() => _toolbar.Visibility = ViewStates.Gone;

        /// <summary>
        /// This only records the flag for the shown code to read. The toolbar's navigation icon is
        /// not changed. In AppCompat, enabling this shows the up arrow on the toolbar.
        /// </summary>
        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;

        public override void Show() => _toolbar.Visibility = ViewStates.Visible;
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        public virtual ActionBar SupportActionBar { get; private set; }

        public virtual void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ToolbarActionBar(toolbar, Title);

        protected override void OnTitleChanged(ICharSequence title, Color color)
        {
            if (SupportActionBar != null)
            {
                SupportActionBar.Title = title?.ToString();
            }
        }
    }

    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        /// <summary>
        /// This is a plain stored flag, and nothing in this stub reads it. In AppCompat, it turns
        /// on loading vector drawables from resources on older platforms.
        /// </summary>
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class AlertDialog : AppCompatDialog
    {
        internal readonly Android.App.AlertController Alert;

        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new Android.App.AlertController(this);
        }

        public ListView ListView => Alert.ListView;

        public Button GetButton(int whichButton) => Alert.GetButton(whichButton);

        public void SetMessage(string message) => Alert.Message = message;

        public void SetView(View view) => Alert.View = view;

        public class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertController.AlertParams _params;
            readonly int _themeResId;

            public Builder(Context context) : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                _params = new Android.App.AlertController.AlertParams(context);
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

            public virtual Builder SetMessage(string message) => Set(() => _params.Message = message);

            public virtual Builder SetView(View view) => Set(() => _params.View = view);

            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Positive, text, handler));

            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_params.Context.GetString(textId), handler);

            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Negative, text, handler));

            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_params.Context.GetString(textId), handler);

            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _params.SetButton(DialogButtonType.Neutral, text, handler));

            Builder Set(System.Action set)
            {
                set();
                return this;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// A toolbar with its title, navigation icon and menu; the device clicks the navigation
    /// button and the menu items.
    /// </summary>
    public class Toolbar : ViewGroup
    {
        IMenu _menu;

        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual IMenu Menu => _menu ??= new MenuBuilder();

        public virtual Drawable NavigationIcon { get; set; }

        public virtual string Title { get; set; }

        internal Color TitleTextColor { get; private set; }

        internal IOnMenuItemClickListener MenuItemClickListener { get; private set; }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        /// <summary>
        /// Its click handler, or else, as the support action bar of its activity, the activity's
        /// Home options item, as AppCompat wires it.
        /// </summary>
        internal void OnNavigationClick()
        {
            if (NavigationClick != null)
            {
                NavigationClick(this, new NavigationClickEventArgs());
            }
            else if (Context is AndroidX.AppCompat.App.AppCompatActivity activity && (activity.SupportActionBar as AndroidX.AppCompat.App.ToolbarActionBar)?.Toolbar == this)
            {
                StandIn.SelectOptionsItem(activity, new MenuBuilder().Add(0, Android.Resource.Id.Home, 0, "home"));
            }
        }

        public virtual void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public virtual void SetNavigationIcon(int resId) => NavigationIcon = Resources.GetDrawable(resId, null);

        public virtual void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => MenuItemClickListener = listener;

        public virtual void SetTitleTextColor(Color color) => TitleTextColor = color;

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public class NavigationClickEventArgs : EventArgs
        {
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        readonly Context _context;

        public PopupMenu(Context context, View anchor)
        {
            _context = context;
            Anchor = anchor;
        }

        internal View Anchor { get; }

        internal bool IsShowing { get; private set; }

        internal IOnMenuItemClickListener MenuItemClickListener { get; private set; }

        public virtual IMenu Menu { get; } = new MenuBuilder();

        public virtual MenuInflater MenuInflater => new MenuInflater(_context);

        public virtual void Dismiss()
        {
            IsShowing = false;
            StandIn.Popups.Remove(this);
        }

        public virtual void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => MenuItemClickListener = listener;

        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                StandIn.Popups.Add(this);
            }
        }

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public class NotificationCompat : Java.Lang.Object
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            string _bigText;

            public BigTextStyle()
            {
            }

            public virtual BigTextStyle BigText(string cs)
            {
                _bigText = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.Extras.PutString(Notification.ExtraBigText, _bigText);
        }

        /// <summary>Collects a notification's parts and builds it.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();
            readonly List<Notification.Action> _actions = new List<Notification.Action>();
            Style _style;

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public virtual Builder AddAction(int icon, string title, PendingIntent intent) => Set(() => _actions.Add(new Notification.Action(icon, title, intent)));

            /// <summary>
            /// Each call returns the same Notification object, so setters called after Build change
            /// a notification already built. AndroidX builds a new Notification on each call.
            /// </summary>
            public virtual Notification Build()
            {
                _notification.Actions = _actions.ToArray();
                _style?.Apply(_notification);
                return _notification;
            }

            public virtual Builder SetAutoCancel(bool autoCancel) => Set(() => _notification.Flags = autoCancel ? _notification.Flags | NotificationFlags.AutoCancel : _notification.Flags & ~NotificationFlags.AutoCancel);

            public virtual Builder SetChannelId(string channelId) => Set(() => _notification.ChannelId = channelId);

            public virtual Builder SetColor(int argb) => Set(() => _notification.Color = argb);

            public virtual Builder SetContentIntent(PendingIntent intent) => Set(() => _notification.ContentIntent = intent);

            public virtual Builder SetContentText(string text) => Set(() => _notification.Extras.PutString(Notification.ExtraText, text));

            public virtual Builder SetContentTitle(string title) => Set(() => _notification.Extras.PutString(Notification.ExtraTitle, title));

            public virtual Builder SetSmallIcon(int icon) => Set(() => _notification.Icon = icon);

            public virtual Builder SetSound(Android.Net.Uri sound) => Set(() => _notification.Sound = sound);

            public virtual Builder SetStyle(Style style) => Set(() => _style = style);

            Builder Set(System.Action set)
            {
                set();
                return this;
            }
        }
    }

    public class ActivityCompat : Content.ContextCompat
    {
        /// <summary>
        /// Answers at once with what is granted now; asking the user is the device's part.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => activity.CheckSelfPermission(p)).ToArray());
        }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, null);
    }

    public sealed class PermissionChecker : Java.Lang.Object
    {
        public const int PermissionDenied = -1;
        public const int PermissionGranted = 0;

        /// <summary>
        /// This only casts the context's answer, so it gives only granted (0) or denied (-1).
        /// AndroidX's PermissionChecker also checks app ops and can return
        /// PERMISSION_DENIED_APP_OP.
        /// </summary>
        public static int CheckSelfPermission(Context context, string permission) => (int)context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
    }
}

namespace AndroidX.Core.View
{
    public class ViewCompat : Java.Lang.Object
    {
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    /// <summary>
    /// The fingerprint reader of the device: one authentication at a time, answered when the
    /// device reports a touch.
    /// </summary>
    public sealed class FingerprintManagerCompat : Java.Lang.Object
    {
        static readonly FingerprintManagerCompat _instance = new FingerprintManagerCompat();
        (AuthenticationCallback Callback, CancellationSignal Cancel)? _pending;

        FingerprintManagerCompat()
        {
        }

        /// <summary>
        /// These two properties start true and are set from within the program; they never query a
        /// device. In AndroidX, both properties ask the platform.
        /// </summary>
        public bool HasEnrolledFingerprints { get; internal set; } = true;

        public bool IsHardwareDetected { get; internal set; } = true;

        /// <summary>
        /// The context is ignored, and every caller gets the one shared instance. AndroidX makes a
        /// new manager for the given context on each call.
        /// </summary>
        public static FingerprintManagerCompat From(Context context) => _instance;

        /// <summary>
        /// Here, crypto, flags and handler are ignored, and a new call silently replaces any
        /// waiting authentication. Cancelling the signal only makes Touch decline; no callback is
        /// made. On the platform, cancelling reports OnAuthenticationError, and callbacks run on
        /// the given handler.
        /// </summary>
        public void Authenticate(CryptoObject crypto, int flags, CancellationSignal cancel, AuthenticationCallback callback, Handler handler)
        {
            _pending = (callback, cancel);
        }

        /// <summary>A finger on the reader: recognised or not; false when no authentication waits for one.</summary>
        internal bool Touch(bool recognised)
        {
            if (_pending is not { } pending || pending.Cancel?.IsCanceled == true)
            {
                return false;
            }
            if (recognised)
            {
                _pending = null;
                pending.Callback.OnAuthenticationSucceeded(new AuthenticationResult());
            }
            else
            {
                pending.Callback.OnAuthenticationFailed();
            }
            return true;
        }

        /// <summary>A new process has no authentication going.</summary>
        internal void Reset() => _pending = null;

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(int errMsgId, ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationHelp(int helpMsgId, ICharSequence helpString)
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }
        }

        public sealed class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult()
            {
            }
        }

        public class CryptoObject : Java.Lang.Object
        {
        }
    }
}

namespace AndroidX.LocalBroadcastManager.Content
{
    /// <summary>
    /// Broadcasts within the app: each receiver whose filter has the intent's action gets it, on
    /// the UI thread's next turn.
    /// </summary>
    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager _instance;
        readonly Context _appContext;
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();

        LocalBroadcastManager(Context appContext)
        {
            _appContext = appContext;
        }

        public static LocalBroadcastManager GetInstance(Context context) => _instance ??= new LocalBroadcastManager(context.ApplicationContext ?? context);

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((receiver, filter));
            }
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                _receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        public bool SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter)> matching;
            lock (_receivers)
            {
                // Only the intent's action is matched here. AndroidX's LocalBroadcastManager
                // matches the whole IntentFilter, including type, scheme, data and categories.
                matching = _receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            }
            StandIn.Post(() => matching.ForEach(r => r.Receiver.OnReceive(_appContext, intent)));
            return matching.Count > 0;
        }

        /// <summary>A new process has no receivers.</summary>
        internal static void Reset() => _instance = null;
    }
}
