/*
 * Shows a date picker as a DialogFragment: the constructor only stores the context, start date,
 * title, date-set callback, dialog type and an optional range. OnCreateDialog builds a
 * CustomDatePickerDialog from these values when the fragment manager asks for the dialog, then
 * narrows its range and sets its title.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using MyPay.AndroidApp.CustomControls;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    public class DatePickerDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private readonly Context _context;
        private readonly string _title;
        private readonly DateTime _date;
        private readonly EventHandler<DatePickerDialog.DateSetEventArgs> _dateSetCallBack;
        private readonly CustomDatePickerDialog.DatePickerDialogType _datePickerDialogType;
        /// <summary>
        /// Leaving either bound as default(DateTime) means OnCreateDialog puts no limit on that
        /// side of the picker.
        /// </summary>
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;

        public DatePickerDialogFragment(Context context,
            DateTime date,
            string title,
            EventHandler<DatePickerDialog.DateSetEventArgs> dateSetCallBack,
            AndroidApp.CustomControls.CustomDatePickerDialog.DatePickerDialogType datePickerDialogType,
            DateTime startDate,
            DateTime endDate)
        {
            _context = context;
            _date = date;
            _title = title;
            _dateSetCallBack = dateSetCallBack;
            _datePickerDialogType = datePickerDialogType;
            _startDate = startDate;
            _endDate = endDate;
        }

        /// <summary>
        /// The picker opens on the given date and allows only dates from the start to the end
        /// date (a default date sets no bound); OK hands the date to the callback.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Android's DatePicker counts months from zero, so March (month 3 in .NET) is passed
            // as 2.
            var dialog = new CustomDatePickerDialog(_context, _dateSetCallBack, _date.Year, _date.Month - 1, _date.Day, _datePickerDialogType);
            if (_startDate != default(DateTime))
            {
                dialog.DatePicker.MinDate = ToMilliseconds(_startDate);
            }
            if (_endDate != default(DateTime))
            {
                dialog.DatePicker.MaxDate = ToMilliseconds(_endDate);
            }
            if (!string.IsNullOrEmpty(_title))
            {
                dialog.SetTitle(_title);
            }
            return dialog;
        }

        /// <summary>
        /// Gives the value that DatePicker.MinDate and MaxDate expect: milliseconds since the Unix
        /// epoch.
        /// </summary>
        private static long ToMilliseconds(DateTime date)
        {
            // The time of day is dropped and the DateTime kind is ignored, so one day after the
            // epoch gives 86,400,000 whatever the hour.
            return (long)(date.Date - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
    }
}
