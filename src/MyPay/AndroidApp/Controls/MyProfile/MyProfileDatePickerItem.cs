/*
 * Shows a date field row. The stored value is displayed as a birthday string in an edit text that
 * cannot be typed into and carries a calendar icon. A tap opens a DatePickerDialog set to the
 * stored date, or to today when there is none. Confirming the dialog passes the picked date to the
 * callback, both as a date string and as display text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using MyPay.Common.Model.HR;
using MyPay.Core;
using Android.Runtime;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    class MyProfileDatePickerItem : MyProfileBaseItem
    {
        #region Properties

        private DatePickerDialog _datePicker;
        /// <summary>
        /// The date from the most recent confirmed pick.
        /// </summary>
        private DateTime _dateTime;

        /// <summary>
        /// The display format gives a two-digit day, the full month name and a four-digit year.
        /// </summary>
        private const string DateTimeDisplayFormat = "dd MMMM yyyy";

        #endregion
        #region Constructs

        public MyProfileDatePickerItem(Context context, ControlViewModel controlViewModel, OnFinishInput callback) : base(context, controlViewModel, callback)
        {
            _controlViewModel = controlViewModel;
            _context = context;
        }

        #endregion
        #region Functions

        public override void InitView()
        {
            base.InitView();
            // This runs after base.InitView, once EditTextValue exists, so taps open the picker
            // instead of the keyboard.
            DisableEditText();
        }

        protected override void ValueText()
        {
            EditTextValue.Text = _controlViewModel.Value.ToBirthdayString();
        }

        public override void OnClickListener(MyProfileBaseItem view, OnFinishInput callback)
        {
            DateTime date;
            if (string.IsNullOrEmpty(_controlViewModel.Value)) date = DateTime.Now;
            else date = Convert.ToDateTime(_controlViewModel.Value);

            _datePicker = new DatePickerDialog(_context, Resource.Style.datepicker_style, (sender, e) =>
            {
                // The date is read back from the dialog's picker, not from the event arguments.
                _dateTime = _datePicker.DatePicker.DateTime;
                callback.Invoke(this, _dateTime.ToDateString(), _dateTime.ToString(DateTimeDisplayFormat), _controlViewModel);
            }, date.Year, date.Month - 1, date.Day);
            _datePicker.SetTitle(_controlViewModel.Label);
            _datePicker.Show();
        }

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.my_profile_date_picker_item, this);
        }

        protected override void ShowDrawable()
        {
            // Set the drawable for date field
            EditTextValue.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Mipmap.icon_fabtoolbar_my_calendar), null);
        }

        protected override View ViewToBeDisabled()
        {
            // The edit text is what SetReadonly locks when the field is read-only.
            return EditTextValue;
        }

        #endregion
    }
}
