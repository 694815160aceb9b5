// Stand-in for the Android platform (Mono.Android): the widgets, adapters, filters and toasts the
// app uses, and the web view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        /// <summary>
        /// Jumps to the target at once and keeps it as given, with no animation; Android's
        /// ScrollView animates the scroll and clamps the target to the content's bounds.
        /// </summary>
        public virtual void SmoothScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// Text with its listeners: setting it raises TextChanged; the editor action comes through
    /// OnEditorAction, as the input method calls it.
    /// </summary>
    public class TextView : View
    {
        ICharSequence _text = new Java.Lang.String(string.Empty);
        IOnEditorActionListener _editorActionListener;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual MatchOptions AutoLinkMask { get; set; }

        public int CurrentTextColor { get; private set; } = Color.Black;

        public virtual GravityFlags Gravity { get; set; }

        public virtual string Hint { get; set; }

        public virtual ImeAction ImeOptions { get; set; }

        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>
        /// A fixed ratio of the text size; Android derives line height from the typeface's font
        /// metrics and the line-spacing settings.
        /// </summary>
        public virtual int LineHeight => (int)System.Math.Round(TextSize * 1.17f);

        public virtual bool LinksClickable { get; set; } = true;

        public virtual int MaxHeight { get; private set; } = int.MaxValue;

        public virtual int MaxLines { get; private set; } = int.MaxValue;

        public virtual IMovementMethod MovementMethod { get; set; }

        public virtual string Text
        {
            get { return _text.ToString(); }
            set { TextFormatted = new Java.Lang.String(value ?? string.Empty); }
        }

        public virtual ICharSequence TextFormatted
        {
            get { return _text; }
            set
            {
                var before = _text.Length();
                _text = value ?? new Java.Lang.String(string.Empty);
                OnTextChanged(_text, 0, before, _text.Length());
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before, _text.Length()));
            }
        }

        public virtual float TextSize { get; set; } = 14f;

        public virtual Typeface Typeface { get; set; }

        internal Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        /// <summary>
        /// What the input method calls for its action key: the listener first, then the event.
        /// </summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            // The listener and the event are kept apart here and can both be set, whereas in
            // Xamarin.Android the EditorAction event sits in the same listener slot, so one
            // replaces the other. When neither handles the action, Android also runs its default
            // action, such as moving focus or closing the keyboard; this stub does not.
            if (_editorActionListener != null && _editorActionListener.OnEditorAction(this, actionCode, null))
            {
                return;
            }
            EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
        }

        public virtual void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
        {
            CompoundDrawables = new[] { start, top, end, bottom };
        }

        public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new[] { left, top, right, bottom };
        }

        /// <summary>
        /// Only caps the lines at the count; Android's SetLines fixes both the minimum and the
        /// maximum, so the view is exactly that many lines tall.
        /// </summary>
        public virtual void SetLines(int lines) => MaxLines = lines;

        public virtual void SetMaxHeight(int maxPixels) => MaxHeight = maxPixels;

        public virtual void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public virtual void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;

        /// <summary>
        /// Only changes MaxLines; on Android, single-line mode also changes the input type and the
        /// text transformation, turning newlines into spaces.
        /// </summary>
        public virtual void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public virtual void SetText(ICharSequence text, BufferType type) => TextFormatted = text;

        public virtual void SetTextColor(Color color) => CurrentTextColor = color;

        /// <summary>
        /// The style argument is ignored; Android applies it, choosing a bold or italic variant of
        /// the typeface or faking one.
        /// </summary>
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }

            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public virtual void SelectAll()
        {
            SelectionStart = 0;
            SelectionEnd = Text.Length;
        }

        /// <summary>
        /// No range check here; Android throws IndexOutOfBoundsException for an index outside the
        /// text. Setting the text does not reset the selection either, as it does on Android.
        /// </summary>
        public virtual void SetSelection(int index)
        {
            SelectionStart = index;
            SelectionEnd = index;
        }
    }

    /// <summary>
    /// Typing filters the adapter's items through its filter.
    /// </summary>
    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual IListAdapter Adapter { get; set; }

        /// <summary>
        /// Filters on every change, even of empty or one-character text, and skips the base
        /// handler; Android filters only once the text reaches the threshold, which is two
        /// characters by default.
        /// </summary>
        protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            (Adapter as IFilterable)?.Filter?.InvokeFilter(text.ToString());
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context)
        {
        }
    }

    /// <summary>
    /// Checked raises CheckedChange when it changes; a click toggles it. A radio button checked
    /// inside a radio group unchecks the others.
    /// </summary>
    public abstract class CompoundButton : Button
    {
        bool _checked;
        bool _broadcasting;
        IOnCheckedChangeListener _listener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                // As on Android, a change made from a listener raises no listener again.
                if (_broadcasting)
                {
                    return;
                }
                _broadcasting = true;
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                _broadcasting = false;
                if (value && this is RadioButton && Parent is RadioGroup group)
                {
                    group.OnChildChecked(this);
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>A checked radio button stays checked when clicked.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                base.Toggle();
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        IOnCheckedChangeListener _listener;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// An id that matches no radio button changes nothing here, whereas Android still records
        /// it as the checked id and notifies the listener.
        /// </summary>
        public void Check(int id)
        {
            if (id == -1)
            {
                ClearCheck();
            }
            else if (FindViewById(id) is RadioButton button)
            {
                button.Checked = true;
            }
        }

        public void ClearCheck()
        {
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton button)
                {
                    button.Checked = false;
                }
            }
            SetCheckedId(-1);
        }

        public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        internal void OnChildChecked(CompoundButton checkedButton)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton button && button != checkedButton)
                {
                    button.Checked = false;
                }
            }
            SetCheckedId(checkedButton.Id);
        }

        void SetCheckedId(int id)
        {
            CheckedRadioButtonId = id;
            _listener?.OnCheckedChanged(this, id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual Drawable Drawable { get; private set; }

        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public virtual void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId, null);

        /// <summary>
        /// Only decodes a file at the URI's path; Android resolves content, file and resource URIs
        /// through the content resolver.
        /// </summary>
        public virtual void SetImageURI(Net.Uri uri) => SetImageBitmap(uri == null ? null : BitmapFactory.DecodeFile(uri.Path));
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : this(context)
        {
        }
    }

    /// <summary>
    /// The picked date; month is zero-based. Changes outside MinDate and MaxDate are clamped, and
    /// each change is reported to the listener.
    /// </summary>
    public class DatePicker : FrameLayout
    {
        DateTime _date = DateTime.Today;
        IOnDateChangedListener _listener;

        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DateTime DateTime => _date;

        public virtual int DayOfMonth => _date.Day;

        public virtual int Month => _date.Month - 1;

        public virtual int Year => _date.Year;

        /// <summary>Milliseconds since 1970 (UTC), as on Android.</summary>
        public virtual long MaxDate { get; set; } = long.MaxValue;

        /// <summary>
        /// Unbounded by default here, whereas Android limits dates to the years 1900 through 2100.
        /// Setting either bound does not clamp the current date until the next Init or UpdateDate,
        /// unlike Android, where it is clamped at once.
        /// </summary>
        public virtual long MinDate { get; set; } = long.MinValue;

        public virtual void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            _date = Clamp(new DateTime(year, monthOfYear + 1, dayOfMonth));
            _listener = onDateChangedListener;
        }

        public virtual void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = Clamp(new DateTime(year, month + 1, dayOfMonth));
            if (date != _date)
            {
                _date = date;
                _listener?.OnDateChanged(this, Year, Month, DayOfMonth);
            }
        }

        DateTime Clamp(DateTime date)
        {
            var millis = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeMilliseconds();
            if (millis < MinDate)
            {
                return DateTimeOffset.FromUnixTimeMilliseconds(MinDate).UtcDateTime.Date;
            }
            return millis > MaxDate ? DateTimeOffset.FromUnixTimeMilliseconds(MaxDate).UtcDateTime.Date : date;
        }

        public interface IOnDateChangedListener : IJavaObject
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        /// <summary>
        /// Starts at zero and raises no time-changed callback when set; Android's picker starts at
        /// the current time.
        /// </summary>
        public virtual int Hour { get; set; }

        public virtual int Minute { get; set; }

        public bool Is24HourView { get; private set; }

        public virtual void SetIs24HourView(bool is24HourView) => Is24HourView = is24HourView;
    }

    /// <summary>
    /// Tabs by tag; the current tab's content view is shown and the others are hidden.
    /// </summary>
    public class TabHost : FrameLayout
    {
        readonly List<TabSpec> _tabs = new List<TabSpec>();
        int _currentTab = -1;

        public TabHost(Context context) : base(context)
        {
        }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CurrentTab
        {
            get { return _currentTab; }
            set
            {
                if (value < 0 || value >= _tabs.Count || value == _currentTab)
                {
                    return;
                }
                _currentTab = value;
                for (var i = 0; i < _tabs.Count; i++)
                {
                    var content = FindViewById(_tabs[i].ContentId);
                    if (content != null)
                    {
                        content.Visibility = i == value ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
                TabChanged?.Invoke(this, new TabChangeEventArgs(_tabs[value].Tag));
            }
        }

        public string CurrentTabTag => _currentTab < 0 ? null : _tabs[_currentTab].Tag;

        public event EventHandler<TabChangeEventArgs> TabChanged;

        /// <summary>
        /// An empty body; Android's Setup looks up the tab widget and the tab content frame by
        /// their ids and throws when either is missing.
        /// </summary>
        public virtual void Setup()
        {
        }

        public virtual TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        public virtual void AddTab(TabSpec tabSpec)
        {
            _tabs.Add(tabSpec);
            if (_currentTab == -1)
            {
                CurrentTab = 0;
            }
            else
            {
                var content = FindViewById(tabSpec.ContentId);
                if (content != null)
                {
                    content.Visibility = ViewStates.Gone;
                }
            }
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            internal int ContentId { get; private set; }

            internal string Label { get; private set; }

            public virtual TabSpec SetContent(int viewId)
            {
                ContentId = viewId;
                return this;
            }

            public virtual TabSpec SetIndicator(string label)
            {
                Label = label;
                return this;
            }
        }

        public class TabChangeEventArgs : EventArgs
        {
            public TabChangeEventArgs(string tabId)
            {
                TabId = tabId;
            }

            public string TabId { get; }
        }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable : IJavaObject
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public virtual bool AreAllItemsEnabled() => true;

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position) => 0;

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool IsEnabled(int position) => true;

        public virtual void NotifyDataSetChanged() => _observers.ToList().ForEach(o => o.OnChanged());

        public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.FromValue(this[position]);
    }

    /// <summary>
    /// Items shown through a layout holding a text view; a row shows the item's string.
    /// </summary>
    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly IList _objects;
        readonly int _resource;
        int _dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<object>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            Context = context;
            _resource = resource;
            _dropDownResource = resource;
            _objects = objects;
        }

        public Context Context { get; }

        public override int Count => _objects.Count;

        /// <summary>
        /// No filter here, so an AutoCompleteTextView using this adapter filters nothing; Android's
        /// ArrayAdapter supplies a filter that matches items by prefix.
        /// </summary>
        public virtual Filter Filter => null;

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.FromValue(_objects[position]);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, _resource);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, _dropDownResource);

        public virtual void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        View CreateViewFromResource(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            // Falls back to a child with the id text1; Android's constructors used here need the
            // inflated view itself to be a TextView and throw when it is not.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            text.Text = GetItem(position)?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource)
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects as IList ?? new List<T>(objects))
        {
        }

        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects)
        {
        }
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        bool AreAllItemsEnabled();

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetChildId(int groupPosition, int childPosition);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        int GetChildrenCount(int groupPosition);

        Java.Lang.Object GetGroup(int groupPosition);

        long GetGroupId(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);

        void OnGroupCollapsed(int groupPosition);

        void OnGroupExpanded(int groupPosition);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseExpandableListAdapter()
        {
        }

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public virtual bool IsEmpty => GroupCount == 0;

        public virtual bool AreAllItemsEnabled() => true;

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void NotifyDataSetChanged() => _observers.ToList().ForEach(o => o.OnChanged());

        public virtual void OnGroupCollapsed(int groupPosition)
        {
        }

        public virtual void OnGroupExpanded(int groupPosition)
        {
        }

        public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    /// <summary>
    /// Runs PerformFiltering on a pool thread and PublishResults on the thread that asked, whose
    /// synchronization context counts the filtering as an operation in flight.
    /// </summary>
    public abstract class Filter : Java.Lang.Object
    {
        protected Filter()
        {
        }

        public void InvokeFilter(string constraint)
        {
            var context = SynchronizationContext.Current;
            var text = constraint == null ? null : new Java.Lang.String(constraint);
            context?.OperationStarted();
            // Each call gets its own task and none is dropped, so results from an earlier call can
            // be published after those from a later one. Android queues requests on one worker
            // thread and discards any still waiting when a new one arrives.
            Task.Run(() =>
            {
                var results = PerformFiltering(text);
                if (context == null)
                {
                    PublishResults(text, results);
                }
                else
                {
                    context.Post(state => PublishResults(text, results), null);
                    context.OperationCompleted();
                }
            });
        }

        protected abstract FilterResults PerformFiltering(ICharSequence constraint);

        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public class FilterResults : Java.Lang.Object
        {
            public FilterResults()
            {
            }

            public int Count { get; set; }

            public Java.Lang.Object Values { get; set; }
        }
    }

    /// <summary>
    /// A view showing an adapter's items, with the selected and clicked item. The device renders
    /// rows through the adapter.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        int _selectedPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal abstract IAdapter RawAdapter { get; }

        /// <summary>Makes its rows through its adapter, as a layout pass does.</summary>
        internal virtual void LayoutRows()
        {
        }

        /// <summary>Puts the rows in place of the children it had.</summary>
        internal void SetRows(IEnumerable<View> rows)
        {
            RemoveAllViews();
            foreach (var row in rows.Where(r => r != null))
            {
                (row.Parent as ViewGroup)?.RemoveView(row);
                AddView(row);
            }
        }

        public virtual IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public virtual Java.Lang.Object SelectedItem => GetItemAtPosition(_selectedPosition);

        public virtual int SelectedItemPosition => _selectedPosition;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual Java.Lang.Object GetItemAtPosition(int position)
        {
            var adapter = RawAdapter;
            return adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Moves the selection; a change is reported to the listener and the event.</summary>
        internal void SelectPosition(int position, bool notify)
        {
            if (position == _selectedPosition)
            {
                return;
            }
            _selectedPosition = position;
            if (!notify)
            {
                return;
            }
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                return;
            }
            var id = RawAdapter.GetItemId(position);
            // The listener and the event get a null view; Android passes the selected row's view.
            OnItemSelectedListener?.OnItemSelected(this, null, position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, id));
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);

            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract T Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        internal void OnScrollStateChanged(ScrollState scrollState) => ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, scrollState));

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        IListAdapter _adapter;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                SelectPosition(-1, false);
            }
        }

        public virtual Drawable Divider { get; set; }

        public virtual int DividerHeight { get; set; } = 1;

        public virtual void SetSelection(int position) => SelectPosition(position, false);

        /// <summary>A row for each item, in order.</summary>
        internal override void LayoutRows() => SetRows(Enumerable.Range(0, _adapter?.Count ?? 0).Select(i => _adapter.GetView(i, null, this)).ToList());
    }

    /// <summary>
    /// Groups with children; expanding or collapsing a group tells the adapter and the listener.
    /// </summary>
    public class ExpandableListView : ListView
    {
        readonly HashSet<int> _expanded = new HashSet<int>();
        IOnGroupCollapseListener _collapseListener;
        IOnGroupExpandListener _expandListener;

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IExpandableListAdapter ExpandableListAdapter { get; private set; }

        public virtual bool CollapseGroup(int groupPos)
        {
            if (!_expanded.Remove(groupPos))
            {
                return false;
            }
            ExpandableListAdapter?.OnGroupCollapsed(groupPos);
            _collapseListener?.OnGroupCollapse(groupPos);
            return true;
        }

        public virtual bool ExpandGroup(int groupPos)
        {
            if (!_expanded.Add(groupPos))
            {
                return false;
            }
            ExpandableListAdapter?.OnGroupExpanded(groupPos);
            _expandListener?.OnGroupExpand(groupPos);
            return true;
        }

        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            ExpandableListAdapter = adapter;
            _expanded.Clear();
        }

        public virtual void SetOnGroupCollapseListener(IOnGroupCollapseListener l) => _collapseListener = l;

        public virtual void SetOnGroupExpandListener(IOnGroupExpandListener l) => _expandListener = l;

        /// <summary>The (group, child) of each row; child is -1 on a group's row.</summary>
        internal List<(int Group, int Child)> RowPositions { get; } = new List<(int, int)>();

        /// <summary>A row for each group, followed by the rows of its children when expanded.</summary>
        internal override void LayoutRows()
        {
            var rows = new List<View>();
            RowPositions.Clear();
            var adapter = ExpandableListAdapter;
            for (var group = 0; group < (adapter?.GroupCount ?? 0); group++)
            {
                var expanded = IsGroupExpanded(group);
                rows.Add(adapter.GetGroupView(group, expanded, null, this));
                RowPositions.Add((group, -1));
                var children = expanded ? adapter.GetChildrenCount(group) : 0;
                for (var child = 0; child < children; child++)
                {
                    rows.Add(adapter.GetChildView(group, child, child == children - 1, null, this));
                    RowPositions.Add((group, child));
                }
            }
            SetRows(rows);
        }

        public interface IOnGroupCollapseListener : IJavaObject
        {
            void OnGroupCollapse(int groupPosition);
        }

        public interface IOnGroupExpandListener : IJavaObject
        {
            void OnGroupExpand(int groupPosition);
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter _adapter;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                // The first item is selected without any notification; Android reports this
                // initial selection to OnItemSelected after the next layout.
                SelectPosition(value != null && value.Count > 0 ? 0 : -1, false);
            }
        }

        public virtual void SetSelection(int position) => SelectPosition(position, true);

        /// <summary>
        /// The animate flag is ignored.
        /// </summary>
        public virtual void SetSelection(int position, bool animate) => SelectPosition(position, true);

        /// <summary>The selected item's row.</summary>
        internal override void LayoutRows() => SetRows(SelectedItemPosition < 0 ? new View[0] : new[] { _adapter.GetView(SelectedItemPosition, null, this) });
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// Shown as a window of its own for its duration.
    /// </summary>
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public virtual ToastLength Duration { get; set; }

        public virtual View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var toast = new Toast(context) { Duration = duration };
            toast.View = new TextView(context) { Text = text };
            return toast;
        }

        public virtual void Show()
        {
            var windowManager = (IWindowManager)Context.GetSystemService(Context.WindowService);
            // Each toast goes straight into the window manager, so toasts shown together overlap;
            // Android queues them through the system and shows one at a time.
            windowManager.AddView(View, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            StandIn.Note("toast: " + StandIn.TextOf(View));
            new Handler().PostDelayed(() => windowManager.RemoveView(View), Duration == ToastLength.Long ? 3500 : 2000);
        }
    }
}

namespace Android.Webkit
{
    using Android.Widget;

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    /// <summary>
    /// Keeps the page it is given; loading finishes on the next turn of the UI loop.
    /// </summary>
    public class WebView : AbsoluteLayout
    {
        WebViewClient _client;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal string Data { get; private set; }

        public string Url { get; private set; }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // The page is only stored; nothing parses or renders it and no script runs, unlike
            // Android's WebView.
            Data = data;
            Url = historyUrl ?? baseUrl ?? "about:blank";
            Post(() => _client?.OnPageFinished(this, Url));
        }

        public virtual void SetWebViewClient(WebViewClient client) => _client = client;
    }
}
