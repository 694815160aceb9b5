/*
 * Serves as the abstract base for one profile field row, a RelativeLayout with a title, a value
 * edit text and a switch. After construction, InitView must be called: it has the subclass inflate
 * its layout, looks up the child views by id, fills the title and value, and applies read-only
 * locking. Subclasses choose the layout and the view to lock, and may override the drawable, the
 * value text and the click behaviour. Clicks are routed to OnClickListener with the callback given
 * at construction. Two rows are equal when their labels are equal.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.CustomControls;
using MyPay.Common.Model.HR;
using Android.Runtime;
using MyPay.Core;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    public abstract class MyProfileBaseItem : RelativeLayout, View.IOnClickListener
    {
        #region Properties

        /// <summary>
        /// This field and the next two are null until InitView, or stay null if the layout has no
        /// view with the matching id.
        /// </summary>
        private MyPayMediumTextView _itemTextTitle;
        private MyPayRegularEditText _itemTextValue;
        private Switch _itemSwitch;

        protected Context _context;
        protected ControlViewModel _controlViewModel;
        /// <summary>
        /// Handed to OnClickListener so a subclass can report the value the user chose.
        /// </summary>
        protected OnFinishInput _finishInputCallback;

        public MyPayMediumTextView TextViewTitle
        {
            get { return _itemTextTitle; }
        }

        public MyPayRegularEditText EditTextValue
        {
            get { return _itemTextValue; }
        }

        public Switch Switch
        {
            get { return _itemSwitch; }
        }

        #endregion
        #region Constructs

        public MyProfileBaseItem(Context context, ControlViewModel model, OnFinishInput callback) : base(context)
        {
            _context = context;
            _controlViewModel = model;
            _finishInputCallback = callback;
        }

        #endregion
        #region Virtual and Abstract Functions

        /// <summary>
        /// newValue is the value to store, and newDisplayValue is the text to show for it.
        /// </summary>
        public delegate void OnFinishInput(MyProfileBaseItem clickedView, string newValue, string newDisplayValue, ControlViewModel model, bool isFocusEvent = false);

        protected abstract View ViewToBeDisabled();

        protected abstract void OnCreateLayout();

        #endregion
        #region Functions

        public virtual void InitView()
        {
            // The layout must be inflated before the FindViewById lookups below, or they find
            // nothing.
            OnCreateLayout();
            _itemTextTitle = FindViewById<MyPayMediumTextView>(Resource.Id.txt_MyProfileItemTitle);
            _itemTextValue = FindViewById<MyPayRegularEditText>(Resource.Id.txt_MyProfileItemContent);
            _itemSwitch = FindViewById<Switch>(Resource.Id.swh_ToggleMyProfile);
            ShowDrawable();
            TitleText();
            ValueText();
            SetReadonly();
            // The row is its own click listener, so a tap anywhere on it reaches OnClick.
            SetOnClickListener(this);
        }

        private void SetReadonly()
        {
            // The row is locked when either the field itself or the whole reportee screen is
            // read-only; the row itself is disabled too, so a tap on it reaches no picker or
            // toggle.
            if (_controlViewModel.ReadOnly || ProfileReporteeActivity.ReadOnly)
            {
                Enabled = false;
                View viewToBeDisabled = ViewToBeDisabled();
                viewToBeDisabled.Enabled = false;
                viewToBeDisabled.Focusable = false;
                viewToBeDisabled.FocusableInTouchMode = false;
            }
        }

        protected void DisableEditText()
        {
            // The field is kept out of focus so no keyboard opens. Its taps instead go to OnClick,
            // which calls PerformClick on the row and so opens the subclass's picker.
            EditTextValue.Focusable = false;
            EditTextValue.Clickable = true;
            EditTextValue.SetOnClickListener(this);
        }

        /// <summary>
        /// By default a tap does nothing; subclasses open their editor here.
        /// </summary>
        public virtual void OnClickListener(MyProfileBaseItem view, OnFinishInput callback)
        {
        }

        protected virtual void ShowDrawable()
        {
        }

        protected void TitleText()
        {
            if (_controlViewModel.Mandatory)
            {
                // For example, a mandatory label "Phone" becomes "Phone*", and the span colours
                // only the last character, the asterisk, red.
                string title = _controlViewModel.Label + "*";
                SpannableString spannableString = new SpannableString(title);
                spannableString.SetSpan(new ForegroundColorSpan(Color.Red), title.Length - 1, title.Length, SpanTypes.ExclusiveExclusive);
                TextViewTitle.SetText(spannableString, TextView.BufferType.Spannable);
            }
            else TextViewTitle.Text = _controlViewModel.Label;
        }

        protected virtual void ValueText()
        {
            // The value field is null-checked because a subclass layout may lack it.
            if (EditTextValue != null) EditTextValue.Text = _controlViewModel.Value;
        }

        public void OnClick(View v)
        {
            // Trace: a tap on the edit text is not from a MyProfileBaseItem, so the row is
            // clicked. That click arrives with the row itself, a concrete subclass, and goes on to
            // OnClickListener.
            if (!v.GetType().IsSubclassOf(typeof(MyProfileBaseItem))) PerformClick();
            else OnClickListener(v as MyProfileBaseItem, _finishInputCallback);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            MyProfileBaseItem item = obj as MyProfileBaseItem;
            if (item == null) return false;

            // Equality compares labels only, so two rows with the same label but different values
            // are equal; GetHashCode matches this rule.
            return item._controlViewModel.Label == _controlViewModel.Label;
        }

        public override int GetHashCode()
        {
            return _controlViewModel.Label.GetHashCode();
        }

        #endregion

    }
}
