/*
 * Shows a time field as a text box that displays the ic_time drawable. When OnClickListener runs,
 * it opens a 12-hour time picker that starts from the field's text, or from the current time if
 * the text is empty. The chosen hour and minute are formatted as h:mm tt and passed to the
 * callback as both stored and displayed value.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MyPay.Common.Model.HR;
using System;
using System.Globalization;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class MyProfileTimePickerItem : MyProfileBaseItem
    {
        private const string TimeFormat = "h:mm tt";

        public MyProfileTimePickerItem(Context context, ControlViewModel controlViewModel, OnFinishInput callback) : base(context, controlViewModel, callback)
        {
        }

        public override void InitView()
        {
            base.InitView();
            DisableEditText();
        }

        public override void OnClickListener(MyProfileBaseItem view, OnFinishInput callback)
        {
            DateTime initialTime;

            if (string.IsNullOrEmpty(view.EditTextValue.Text))
            {
                initialTime = DateTime.Now;
            }
            else
            {
                // The text is parsed with the invariant culture, matching how times are written
                // below; text that cannot be parsed makes Convert.ToDateTime throw.
                initialTime = Convert.ToDateTime(view.EditTextValue.Text, CultureInfo.InvariantCulture);
            }

            var timePickerDialog = new TimePickerDialog(_context, Resource.Style.DateTimePickerTheme, (sender, e) =>
            {
                // Starts from DateTime's default date, so only hour and minute matter; 14 and 5
                // format as "2:05 PM" whatever the device locale's AM/PM designators are.
                DateTime dateTime = new DateTime();
                dateTime = dateTime.AddHours(e.HourOfDay);
                dateTime = dateTime.AddMinutes(e.Minute);
                string time = dateTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
                callback(this, time, time, _controlViewModel, false);
            }, initialTime.Hour, initialTime.Minute, false);

            // The dialog title is the field's current text, so it is empty for a field with no
            // value.
            timePickerDialog.SetTitle(EditTextValue.Text);
            timePickerDialog.Show();
        }

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.profile_inputTextLayout, this);
        }

        protected override void ShowDrawable()
        {
            // The drawable goes in the end slot, which is the right side in left-to-right layouts.
            EditTextValue.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_time), null);
        }

        protected override View ViewToBeDisabled()
        {
            return EditTextValue;
        }
    }
}
