/*
 * Shows a profile field as an editable text box, with an error row beneath it that
 * ProfileExpandableLayout fills when validation fails. InitView finds the error views and adapts
 * the box by ControlType: Hyperlink makes web addresses clickable, and Text Area makes the box
 * multi-line and scrollable inside itself. Every text change runs the onTextChange action.
 * Pressing Done or leaving the field passes the trimmed text to the finish-input callback, and the
 * last argument tells whether losing focus caused it.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MyPay.Common.Model.HR;
using System;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class MyProfileInputTextItem : MyProfileBaseItem, View.IOnFocusChangeListener, TextView.IOnEditorActionListener, View.IOnTouchListener
    {
        private LinearLayout _itemErrorLayout;
        private TextView _itemErrorText;

        private Action _onTextChange;

        public LinearLayout ErrorLayout
        {
            get { return _itemErrorLayout; }
        }

        public TextView ErrorText
        {
            get { return _itemErrorText; }
        }

        public MyProfileInputTextItem(Context context, ControlViewModel controlViewModel, OnFinishInput callback, Action onTextChange)
            : base(context, controlViewModel, callback)
        {
            _onTextChange = onTextChange;
        }

        public override void InitView()
        {
            base.InitView();
            _itemErrorLayout = FindViewById<LinearLayout>(Resource.Id.profile_item_error_layout);
            _itemErrorText = FindViewById<TextView>(Resource.Id.txt_error_msg);

            // The type is compared without regard to case, so "hyperlink" also matches; any other
            // type, such as "Text Field", keeps the layout's default input settings.
            if (_controlViewModel.ControlType.Equals("Hyperlink", StringComparison.OrdinalIgnoreCase))
            {
                EditTextValue.AutoLinkMask = MatchOptions.WebUrls;
                EditTextValue.LinksClickable = true;
            }
            else if (_controlViewModel.ControlType.Equals("Text Area", StringComparison.OrdinalIgnoreCase))
            {
                // Plain text that takes several lines; it is then made non-single-line below.
                EditTextValue.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                EditTextValue.SetLines(5);
                EditTextValue.SetMaxLines(20);
                EditTextValue.Gravity = GravityFlags.Top;
                EditTextValue.ImeOptions = ImeAction.Unspecified;
                EditTextValue.SetSingleLine(false);
                // The box holds up to 20 lines of text but is at most five lines tall, so longer
                // text scrolls inside it; this is why the touch listener is attached.
                EditTextValue.SetMaxHeight(EditTextValue.LineHeight * 5);
                EditTextValue.SetOnTouchListener(this);
            }

            // These listeners are attached for every control type, so Done and focus loss submit
            // plain fields as well as text areas.
            EditTextValue.OnFocusChangeListener = this;
            EditTextValue.SetOnEditorActionListener(this);
            EditTextValue.TextChanged += EditTextValue_TextChanged;
        }

        private void EditTextValue_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            _onTextChange();
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (actionId == ImeAction.Done)
            {
                // Done submits the trimmed text as both stored and displayed value, with false so
                // a rejected value does not scroll the page; returning false leaves the action
                // unconsumed, so its default handling still runs.
                _finishInputCallback(this, EditTextValue.Text.Trim(), EditTextValue.Text.Trim(), _controlViewModel, false);
            }
            return false;
        }

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.profile_inputTextLayout, this);
        }

        public override void OnClickListener(MyProfileBaseItem view, OnFinishInput callback)
        {
            EditTextValue.RequestFocus();
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
            // Only losing focus submits; gaining focus does nothing. The true flag lets the
            // receiver scroll to the field if its value is rejected.
            if (!hasFocus)
            {
                _finishInputCallback(this, EditTextValue.Text.Trim(), EditTextValue.Text.Trim(), _controlViewModel, true);
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (v.Id == EditTextValue.Id) //  if touching with the editText id
            {
                v.Parent.RequestDisallowInterceptTouchEvent(true); //disable parent (scrollveiw) scroll
                if ((e.Action & MotionEventActions.Mask) == MotionEventActions.Up)
                {
                    v.Parent.RequestDisallowInterceptTouchEvent(false); // enable scroll for scrollview
                }
            }
            // Returning false leaves the touch unconsumed, so the EditText still places the cursor
            // and scrolls its own text.
            return false;
        }

        protected override View ViewToBeDisabled()
        {
            return EditTextValue;
        }
    }
}
