/*
 * Shows a date picker dialog whose title, on every date change, becomes "From" or "To" followed by
 * the picked date as "dd MMM yyyy". The dialog type passed to the constructor fixes which label is
 * used.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.App;

namespace MyPay.AndroidApp.CustomControls
{
    public class CustomDatePickerDialog : DatePickerDialog
    {
        public DatePickerDialogType _datePickerDialogType;              

        public CustomDatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack,
                    int year, int monthOfYear, int dayOfMonth, DatePickerDialogType datePickerDialogType)
                : base(context, callBack, year, monthOfYear, dayOfMonth)
        {
            _datePickerDialogType = datePickerDialogType;
        }

        public override void OnDateChanged(DatePicker view, int year, int month, int day)
        {
            // DatePicker months run 0 to 11 while DateTime months run 1 to 12, so month 0 becomes
            // January.
            var currentlySelectedDate = new DateTime(year, month + 1, day);
            var title = $"{(_datePickerDialogType.Equals(DatePickerDialogType.From) ? "From" : "To")}: {currentlySelectedDate.ToString("dd MMM yyyy")}";
            base.OnDateChanged(view, year, month, day);
            SetTitle(title);
        }

        public enum DatePickerDialogType
        {
            From,
            To
        }
    }
}
