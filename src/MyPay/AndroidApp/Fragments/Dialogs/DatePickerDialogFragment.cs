using System;
using Android.App;
using Android.Content;
using MyPay.AndroidApp.CustomControls;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    /// <summary>
    /// The constructor values live only in fields and are not put in Arguments, so a recreated
    /// fragment would not have them.
    /// </summary>
    public class DatePickerDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private readonly Context _context;
        private readonly string _title;
        private readonly DateTime _date;
        private readonly EventHandler<DatePickerDialog.DateSetEventArgs> _dateSetCallBack;
        private readonly CustomDatePickerDialog.DatePickerDialogType _datePickerDialogType;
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
    }
}
