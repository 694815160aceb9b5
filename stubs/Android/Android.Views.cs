// Stand-in for the Android platform (Mono.Android): the view tree, windows, menus, the layout and
// menu inflaters, touch events, animators, interpolators and the input method manager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Mask = 255
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = -2147483648
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null)
        {
        }

        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
            ThemeResId = themeResId;
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal int ThemeResId { get; }
    }

    public interface IViewParent : IJavaObject
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);

        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        readonly DisplayMetrics _metrics;

        internal Display(DisplayMetrics metrics)
        {
            _metrics = metrics;
        }

        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(_metrics);
    }

    /// <summary>
    /// The windows added beside the activities', in order.
    /// </summary>
    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        internal readonly List<View> Views = new List<View>();

        public WindowManagerImpl(DisplayMetrics metrics)
        {
            DefaultDisplay = new Display(metrics);
        }

        public Display DefaultDisplay { get; }

        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            lock (Views)
            {
                Views.Add(view);
            }
        }

        public void RemoveView(View view)
        {
            lock (Views)
            {
                Views.Remove(view);
            }
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
    }

    /// <summary>
    /// A window: its decor view holds the content view; it keeps the flags, layout and soft input
    /// mode asked of it.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        readonly HashSet<WindowFeatures> _features = new HashSet<WindowFeatures>();

        internal Window(Context context)
        {
            Context = context;
            DecorView = new Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
        }

        public Context Context { get; }

        public virtual View CurrentFocus => DecorView.FindFocus();

        public virtual View DecorView { get; }

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        internal WindowManagerFlags Flags { get; private set; }

        internal SoftInput SoftInputMode { get; private set; }

        internal Color StatusBarColor { get; private set; }

        internal int Width { get; private set; } = ViewGroup.LayoutParams.MatchParent;

        internal int Height { get; private set; } = ViewGroup.LayoutParams.MatchParent;

        public bool HasFeature(WindowFeatures feature) => _features.Contains(feature);

        public virtual View FindViewById(int id) => DecorView.FindViewById(id);

        public virtual void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public virtual void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public virtual bool RequestFeature(WindowFeatures featureId)
        {
            _features.Add(featureId);
            return true;
        }

        public virtual void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;

        public virtual void SetContentView(View view)
        {
            var content = (ViewGroup)DecorView;
            content.RemoveAllViews();
            content.AddView(view);
        }

        public virtual void SetLayout(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public virtual void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public virtual void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    /// <summary>
    /// A view: its place in the tree, id, tag, state and listeners. Clicks and touches are given
    /// by the device through PerformClick and DispatchTouchEvent.
    /// </summary>
    public class View : Java.Lang.Object
    {
        readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        IOnClickListener _onClickListener;
        IOnTouchListener _onTouchListener;
        bool _hasFocus;
        IBinder _windowToken;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        public virtual Drawable Background { get; set; }

        public virtual bool Clickable { get; set; }

        public virtual float Elevation { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Focusable { get; set; }

        public virtual bool FocusableInTouchMode { get; set; }

        public virtual bool HasFocus => _hasFocus;

        /// <summary>
        /// In this stub, Width and Height come from the layout params when those are non-negative,
        /// else from the measured size; Android's come from the bounds the last layout pass gave
        /// the view.
        /// </summary>
        public int Height => LayoutParameters != null && LayoutParameters.Height >= 0 ? LayoutParameters.Height : MeasuredHeight;

        public int Width => LayoutParameters != null && LayoutParameters.Width >= 0 ? LayoutParameters.Width : MeasuredWidth;

        public virtual int Id { get; set; } = -1;

        /// <summary>
        /// A view with no parent counts as shown in this stub; in Android, IsShown is false for any
        /// view whose tree is not attached to a window.
        /// </summary>
        public virtual bool IsShown => Visibility == ViewStates.Visible && (Parent == null || ((View)Parent).IsShown);

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int MeasuredHeight { get; private set; }

        public int MeasuredWidth { get; private set; }

        public virtual IOnFocusChangeListener OnFocusChangeListener { get; set; }

        public virtual int PaddingBottom { get; private set; }

        public virtual int PaddingLeft { get; private set; }

        public virtual int PaddingRight { get; private set; }

        public virtual int PaddingTop { get; private set; }

        public virtual IViewParent Parent { get; internal set; }

        public virtual Resources Resources => Context.Resources;

        public virtual View RootView => Parent is View parent ? parent.RootView : this;

        public virtual Java.Lang.Object Tag { get; set; }

        public int Top { get; internal set; }

        public virtual float TranslationY { get; set; }

        public virtual ViewStates Visibility { get; set; }

        /// <summary>The token of the window the view's tree belongs to.</summary>
        public virtual IBinder WindowToken
        {
            get
            {
                // A binder is made on first use for the root of the tree, so the token is never
                // null in this stub; Android gives null while the view is not attached to a
                // window.
                return RootView._windowToken ??= new Binder();
            }
        }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<TouchEventArgs> Touch;

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public virtual ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public virtual View FindFocus() => _hasFocus ? this : null;

        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual bool PerformClick()
        {
            if (_onClickListener == null && Click == null)
            {
                return false;
            }
            _onClickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _onTouchListener != null && _onTouchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            var clickable = Clickable || _onClickListener != null || Click != null;
            // Any Up event clicks an enabled, clickable view here, with no Down needed before it;
            // Android clicks only when the press started on the view and was not cancelled or held
            // as a long press.
            if (Enabled && clickable && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }
            return clickable;
        }

        public virtual bool Post(Action action)
        {
            // When the view was made on a thread with no synchronization context, the action runs
            // at once on the caller's thread in this stub; Android always queues it to run later
            // on the UI thread.
            if (_uiContext == null)
            {
                action();
            }
            else
            {
                _uiContext.Post(state => action(), null);
            }
            return true;
        }

        public virtual bool RequestFocus()
        {
            if (Visibility != ViewStates.Visible || !(Focusable || FocusableInTouchMode))
            {
                return false;
            }
            RootView.FindFocus()?.ClearFocus();
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus()
        {
            if (_hasFocus)
            {
                SetFocused(false);
            }
        }

        void SetFocused(bool hasFocus)
        {
            _hasFocus = hasFocus;
            OnFocusChangeListener?.OnFocusChange(this, hasFocus);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        }

        public virtual void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            return MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        /// <summary>
        /// Empty in this stub; Android marks the view and its parents for a new layout pass.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        /// <summary>Nothing to do: the device draws the views afresh each time it shows the screen.</summary>
        public virtual void Invalidate()
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>For the device: the view draws itself onto the canvas.</summary>
        internal void Draw(Canvas canvas) => OnDraw(canvas);

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public virtual void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid, null);

        public virtual void SetOnClickListener(IOnClickListener l) => _onClickListener = l;

        public virtual void SetOnTouchListener(IOnTouchListener l) => _onTouchListener = l;

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnFocusChangeListener : IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public MotionEvent Event { get; }

            public bool Handled { get; set; }
        }
    }

    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> _children = new List<View>();
        bool _disallowIntercept;

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int ChildCount => _children.Count;

        public virtual Animation.LayoutTransition LayoutTransition { get; set; }

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.Parent = this;
            child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            if (index < 0)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public virtual View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            _disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // This stub never hands the event to a child: the group either intercepts it or
            // handles it as a plain view, and the disallow flag stays set until it is cleared.
            // Android dispatches to the child under the touch point and resets that flag on each
            // Down.
            if (!_disallowIntercept && OnInterceptTouchEvent(e))
            {
                return OnTouchEvent(e);
            }
            return base.DispatchTouchEvent(e);
        }

        public override View FindFocus() => base.FindFocus() ?? _children.Select(c => c.FindFocus()).FirstOrDefault(f => f != null);

        internal override View FindViewTraversal(int id) => base.FindViewTraversal(id) ?? _children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);

        void IViewManager.AddView(View view, LayoutParams @params) => AddView(view, @params);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Height { get; set; }

            public int Width { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int BottomMargin { get; set; }

            public int LeftMargin { get; set; }

            public int RightMargin { get; set; }

            public int TopMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    /// <summary>
    /// Runs a property animation by setting its end value at once.
    /// </summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;

        internal ViewPropertyAnimator(View view)
        {
            _view = view;
        }

        /// <summary>
        /// The duration, and the interpolator below, are ignored in this stub, since the end value
        /// is set at once.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) => this;

        public ViewPropertyAnimator SetInterpolator(Animation.ITimeInterpolator interpolator) => this;

        public ViewPropertyAnimator TranslationY(float value)
        {
            _view.TranslationY = value;
            return this;
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            RawX = x;
            RawY = y;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public float RawX { get; }

        public float RawY { get; }

        /// <summary>
        /// downTime, eventTime and metaState are ignored by this stub; Android keeps them on the
        /// event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public interface IMenuItem : IJavaObject
    {
        bool IsEnabled { get; }

        int ItemId { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        IMenuItem SetEnabled(bool enabled);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(string title);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();

        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();
    }

    /// <summary>
    /// The items of a menu in order; the toolbar and the popup menu hold one.
    /// </summary>
    internal sealed class MenuBuilder : Java.Lang.Object, IMenu
    {
        readonly List<MenuItemImpl> _items = new List<MenuItemImpl>();

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // groupId and order are ignored in this stub, so items stay in the order they were
            // added; Android keeps each item's group and sorts items by their order.
            var item = new MenuItemImpl(itemId, title);
            _items.Add(item);
            return item;
        }

        public void Clear() => _items.Clear();

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => _items[index];

        public int Size() => _items.Count;

        sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
        {
            public MenuItemImpl(int itemId, string title)
            {
                ItemId = itemId;
                TitleFormatted = title == null ? null : new Java.Lang.String(title);
            }

            public bool IsEnabled { get; private set; } = true;

            public int ItemId { get; }

            public Java.Lang.ICharSequence TitleFormatted { get; }

            public IMenuItem SetEnabled(bool enabled)
            {
                IsEnabled = enabled;
                return this;
            }

            /// <summary>The title, as a menu item's toString gives it.</summary>
            public override string ToString() => TitleFormatted?.ToString();
        }
    }

    /// <summary>
    /// Fills menus from the app's menu resources: each item with its id, title, order and enabled
    /// state; the items of a group take the group's id, and a disabled group disables them.
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        public virtual void Inflate(int menuRes, IMenu menu) => AddItems(Context.Resources.GetXml(menuRes), menu, 0, true);

        void AddItems(XElement parent, IMenu menu, int groupId, bool groupEnabled)
        {
            var resources = Context.Resources;
            foreach (var element in parent.Elements())
            {
                var attrs = new XmlAttributeSet(element);
                var id = attrs["id"] == null ? 0 : resources.GetReferenceId(attrs["id"]);
                var enabled = groupEnabled && (attrs["enabled"] == null || bool.Parse(attrs["enabled"]));
                if (element.Name.LocalName == "group")
                {
                    AddItems(element, menu, id, enabled);
                }
                else if (element.Name.LocalName == "item")
                {
                    var order = attrs["orderInCategory"] == null ? 0 : int.Parse(attrs["orderInCategory"], CultureInfo.InvariantCulture);
                    var item = menu.Add(groupId, id, order, attrs["title"] == null ? null : resources.ResolveString(attrs["title"]));
                    if (!enabled)
                    {
                        item.SetEnabled(false);
                    }
                }
            }
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Builds views from the app's layout resources. Each element makes the view class it names:
    /// a simple name is a class of android.widget, android.webkit or android.view; a dotted one
    /// is found by its full name in the loaded assemblies, ignoring case (Java package names),
    /// with or without a leading "com.". The view is made through its (Context, IAttributeSet)
    /// constructor, else its (Context) one, then given the android: attributes the stand-in's
    /// views hold; children are added in order with the layout params their parent makes.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] _classPrefixes = { "Android.Widget.", "Android.Webkit.", "Android.Views." };
        static readonly Dictionary<string, Type> _viewClasses = new Dictionary<string, Type>();

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public virtual Context Context { get; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public static LayoutInflater FromContext(Context context) => From(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// With a root, the new view gets its layout params from the root; attached, it is added
        /// to the root and the root is returned, else the new view is. A merge layout's views go
        /// straight into the root it must be attached to.
        /// </summary>
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = Context.Resources.GetXml(resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root);
                return root;
            }
            var attrs = new XmlAttributeSet(element);
            var view = CreateView(element.Name.LocalName, attrs);
            var layoutParams = root == null ? null : GenerateLayoutParams(root, attrs);
            if (root != null && !attachToRoot)
            {
                view.LayoutParameters = layoutParams;
            }
            InflateChildren(element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, layoutParams);
                return root;
            }
            return view;
        }

        void InflateChildren(XElement element, View parent)
        {
            foreach (var child in element.Elements())
            {
                if (!(parent is ViewGroup group))
                {
                    throw new InflateException(element.Name.LocalName + " cannot hold the child view " + child.Name.LocalName);
                }
                var attrs = new XmlAttributeSet(child);
                var view = CreateView(child.Name.LocalName, attrs);
                var layoutParams = GenerateLayoutParams(group, attrs);
                InflateChildren(child, view);
                group.AddView(view, layoutParams);
            }
        }

        View CreateView(string name, XmlAttributeSet attrs)
        {
            var type = FindViewClass(name);
            View view;
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null)
            {
                view = (View)withAttrs.Invoke(System.Reflection.BindingFlags.DoNotWrapExceptions, null, new object[] { Context, attrs }, null);
            }
            else
            {
                var plain = type.GetConstructor(new[] { typeof(Context) })
                    ?? throw new InflateException("Error inflating class " + name + ": it has no (Context, IAttributeSet) or (Context) constructor");
                view = (View)plain.Invoke(System.Reflection.BindingFlags.DoNotWrapExceptions, null, new object[] { Context }, null);
            }
            ApplyAttributes(view, attrs);
            return view;
        }

        static Type FindViewClass(string name)
        {
            lock (_viewClasses)
            {
                if (!_viewClasses.TryGetValue(name, out var type))
                {
                    var candidates = name.Contains('.')
                        ? new[] { name, name.StartsWith("com.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name }
                        : _classPrefixes.Select(prefix => prefix + name).ToArray();
                    type = candidates
                        .SelectMany(candidate => AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(candidate, false, true)))
                        .FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t))
                        ?? throw new InflateException("Error inflating class " + name + ": no such view class");
                    _viewClasses[name] = type;
                }
                return type;
            }
        }

        void ApplyAttributes(View view, XmlAttributeSet attrs)
        {
            var resources = Context.Resources;
            if (attrs["id"] is string id)
            {
                view.Id = resources.GetReferenceId(id);
            }
            if (attrs["tag"] is string tag)
            {
                view.Tag = resources.ResolveString(tag);
            }
            if (attrs["visibility"] is string visibility)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (attrs["enabled"] is string enabled)
            {
                view.Enabled = bool.Parse(enabled);
            }
            if (attrs["clickable"] is string clickable)
            {
                view.Clickable = bool.Parse(clickable);
            }
            if (attrs["focusable"] is string focusable)
            {
                view.Focusable = bool.Parse(focusable);
            }
            if (attrs["focusableInTouchMode"] is string focusableInTouchMode)
            {
                view.FocusableInTouchMode = bool.Parse(focusableInTouchMode);
            }
            if (attrs["background"] is string background)
            {
                view.Background = resources.ResolveDrawable(background);
            }
            if (view is Widget.TextView textView)
            {
                if (attrs["text"] is string text)
                {
                    textView.Text = resources.ResolveString(text);
                }
                if (attrs["hint"] is string hint)
                {
                    textView.Hint = resources.ResolveString(hint);
                }
                if (attrs["inputType"] is string inputType)
                {
                    textView.InputType = ParseInputType(inputType);
                }
                if (attrs["imeOptions"] is string imeOptions && Enum.TryParse<InputMethods.ImeAction>(imeOptions.Replace("action", string.Empty), true, out var action))
                {
                    textView.ImeOptions = action;
                }
            }
            if (view is Widget.CompoundButton button && attrs["checked"] is string isChecked)
            {
                button.Checked = bool.Parse(isChecked);
            }
            if (view is Widget.LinearLayout linearLayout && attrs["orientation"] is string orientation)
            {
                linearLayout.Orientation = orientation == "vertical" ? Widget.Orientation.Vertical : Widget.Orientation.Horizontal;
            }
            if (view is Widget.ImageView imageView && attrs["src"] is string src)
            {
                imageView.SetImageDrawable(resources.ResolveDrawable(src));
            }
        }

        static Text.InputTypes ParseInputType(string value)
        {
            var type = default(Text.InputTypes);
            foreach (var flag in value.Split('|'))
            {
                // Any other flag, such as phone or textEmailAddress, becomes ClassText in this
                // stub; Android gives such flags their own class or variation bits.
                type |= flag switch
                {
                    "number" => Text.InputTypes.ClassNumber,
                    "numberPassword" => Text.InputTypes.ClassNumber | Text.InputTypes.NumberVariationPassword,
                    "textPassword" => Text.InputTypes.ClassText | Text.InputTypes.TextVariationPassword,
                    "textMultiLine" => Text.InputTypes.ClassText | Text.InputTypes.TextFlagMultiLine,
                    _ => Text.InputTypes.ClassText
                };
            }
            return type;
        }

        /// <summary>The layout params a parent makes from a child's layout_ attributes.</summary>
        ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup parent, XmlAttributeSet attrs)
        {
            var width = ParseDimension(attrs["layout_width"]);
            var height = ParseDimension(attrs["layout_height"]);
            if (parent is Widget.LinearLayout)
            {
                return new Widget.LinearLayout.LayoutParams(width, height, float.Parse(attrs["layout_weight"] ?? "0", CultureInfo.InvariantCulture));
            }
            return new ViewGroup.MarginLayoutParams(width, height);
        }

        /// <summary>match_parent, wrap_content, or a size in px or in dp (and sp) scaled by the density.</summary>
        int ParseDimension(string value)
        {
            switch (value)
            {
                // A missing layout_width or layout_height gives wrap_content in this stub;
                // Android's inflater throws when either one is missing.
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
            }
            var size = Regex.Match(value, @"^(-?[\d.]+)([a-z]*)$");
            var number = float.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture);
            // Every unit but px, including pt, in and mm, is scaled by the density as if it were
            // dp. Android converts those units by their own factors and scales sp by the font
            // scale.
            return (int)(size.Groups[2].Value == "px" ? number : number * Context.Resources.DisplayMetrics.Density + 0.5f);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Animation.ITimeInterpolator
    {
    }

    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float _factor;

        public AccelerateInterpolator(float factor)
        {
            _factor = factor;
        }

        public float GetInterpolation(float input) => _factor == 1f ? input * input : (float)System.Math.Pow(input, 2 * _factor);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    [Flags]
    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2
    }

    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }

    /// <summary>
    /// Whether the soft keyboard is up, and for which view.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        internal bool Shown { get; private set; }

        internal View ServedView { get; private set; }

        public virtual bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (!Shown || windowToken == null || (ServedView != null && ServedView.WindowToken != windowToken))
            {
                return false;
            }
            Shown = false;
            ServedView = null;
            return true;
        }

        public virtual bool ShowSoftInput(View view, ShowSoftInputFlags flags)
        {
            Shown = true;
            ServedView = view;
            return true;
        }

        public virtual void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            Shown = !Shown;
            ServedView = null;
        }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public abstract class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;

        public virtual Animator SetDuration(long duration) => this;

        /// <summary>
        /// Start raises AnimationEnd at once, on the caller's thread; Android runs the animation
        /// over its duration and raises the end later.
        /// </summary>
        public virtual void Start() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Runs by moving straight to its last value: one update, then the end.
    /// </summary>
    public class ValueAnimator : Animator
    {
        readonly int[] _values;

        ValueAnimator(int[] values)
        {
            _values = values;
        }

        public virtual Java.Lang.Object AnimatedValue { get; private set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator(values);

        public override void Start()
        {
            AnimatedValue = _values[_values.Length - 1];
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            base.Start();
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }

    public class LayoutTransition : Java.Lang.Object
    {
        public LayoutTransition()
        {
        }
    }
}
