/*
 * A dialog with an on-screen keypad for entering a leave amount. The unit label and current value
 * come from the arguments bundle, or from saved state. Typed keys build up a text value, and OK
 * parses that text and hands the number to the fragment with HomeActivity's current tag. The
 * keypad limits input to 13 digits, one decimal point and four decimal places, and suppresses
 * leading zeros. The listener is looked up again each time the dialog is built.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MyPay.Core;
using System;
using System.Globalization;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    public class LeaveAmountDialogFragment : AndroidX.Fragment.App.DialogFragment
    {       
        private string _leaveUnit;
        private decimal _leaveAmount;
        /// <summary>
        /// Number of digits allowed after the point; NumberButtonClick refuses a fifth.
        /// </summary>
        private const int DecimalPlacesAllowed = 4;       

        TextView _leaveAmountTextView;
        TextView _leaveUnitTextView;
        /// <summary>
        /// Format for the current-value line when the unit is not "Amount".
        /// </summary>
        private readonly NumberFormatInfo _decimalFormat = MyPay.Core.BusinessLayer.Helper.FormatHelper.GetDecimalFormat();

        public override Dialog OnCreateDialog(Bundle savedState)
        {            
            // Arguments take precedence; saved state is read only when no arguments were set.
            if (Arguments != null)
            {
                GetValuesFromBundle(Arguments);                
            }
            else if (savedState != null)
            {
                GetValuesFromBundle(savedState);
            }

            // The listener is whichever fragment carries HomeActivity's current tag; if that
            // fragment does not implement IHoursDialogListener, _listener is null.
            var fragment = Activity.SupportFragmentManager.FindFragmentByTag(HomeActivity.CurrentFragmentTag);
            _listener = fragment as IHoursDialogListener;


            View view = Activity.LayoutInflater.Inflate(Resource.Layout.edit_hours_dialog, null);
            TextView currentValueTextView = view.FindViewById<TextView>(Resource.Id.tv_currentValue);

            // The "Amount" unit shows digit grouping and up to four decimals with no trailing
            // zeros, so 1234.5 shows as 1,234.5 in an English culture; other units use the "N"
            // format with the helper's NumberFormatInfo.
            if (_leaveUnit.Equals("Amount"))            
                currentValueTextView.Text = $"Current value: {_leaveAmount.ToString("#,##0.####")}";            
            else            
                currentValueTextView.Text = $"Current value: {_leaveAmount.ToString("N", _decimalFormat)}";    
            
            _leaveUnitTextView = view.FindViewById<TextView>(Resource.Id.unitTextView);
            _leaveUnitTextView.Text = $"{_leaveUnit}:";
            _leaveAmountTextView = view.FindViewById<TextView>(Resource.Id.tv_hoursvalue);
            // Entry always starts from "0", not from the current value; the first non-zero digit
            // replaces this zero.
            _leaveAmountTextView.Text = "0";

            SetupButtonEvents(view);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);
            builder.SetTitle($"Edit {_leaveUnit}");            
            builder.SetPositiveButton("OK", OkClicked);
            builder.SetNegativeButton("Cancel", CancelClicked);
            
            return builder.Create();
        }

        public interface IHoursDialogListener
        {
            void OnHoursDialogOkClick(LeaveAmountDialogFragment dialog, decimal hoursValue);
        }

        private IHoursDialogListener _listener;

        void OkClicked(object sender, DialogClickEventArgs e)
        {
            // A trailing point such as "12." is dropped before parsing; any other text that fails
            // to parse is reported as 0. The keypad's point is the decimal point whatever the
            // device's culture, so the text is parsed with the invariant culture.
            if (_leaveAmountTextView.Text.EndsWith("."))
                _leaveAmountTextView.Text = _leaveAmountTextView.Text.Replace(".", string.Empty);
            _listener.OnHoursDialogOkClick(this, decimal.TryParse(_leaveAmountTextView.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result) ? result : 0);
        }

        /// <summary>
        /// Cancel only closes the dialog, and no value is reported.
        /// </summary>
        void CancelClicked(object sender, DialogClickEventArgs e)
        {

        }        

        private void SetupButtonEvents(View view)
        {
            TextView oneButton      = view.FindViewById<TextView>(Resource.Id.btn_onevalue);
            TextView twoButton      = view.FindViewById<TextView>(Resource.Id.btn_twovalue);
            TextView threeButton    = view.FindViewById<TextView>(Resource.Id.btn_threevalue);
            TextView fourButton     = view.FindViewById<TextView>(Resource.Id.btn_fourvalue);
            TextView fiveButton     = view.FindViewById<TextView>(Resource.Id.btn_fivevalue);
            TextView sixButton      = view.FindViewById<TextView>(Resource.Id.btn_sixvalue);
            TextView sevenButton    = view.FindViewById<TextView>(Resource.Id.btn_sevenvalue);
            TextView eightButton    = view.FindViewById<TextView>(Resource.Id.btn_eightvalue);
            TextView nineButton     = view.FindViewById<TextView>(Resource.Id.btn_ninevalue);
            TextView zeroButton     = view.FindViewById<TextView>(Resource.Id.btn_zerovalue);
            TextView backSpaceButton = view.FindViewById<TextView>(Resource.Id.btn_clear);
            // The button with the double-zero id acts as the decimal-point key.
            TextView dotButton      = view.FindViewById<TextView>(Resource.Id.btn_doublezerovalue);

            oneButton.Click     += NumberButtonClick;
            twoButton.Click     += NumberButtonClick;
            threeButton.Click   += NumberButtonClick;
            fourButton.Click    += NumberButtonClick;
            fiveButton.Click    += NumberButtonClick;
            sixButton.Click     += NumberButtonClick;
            sevenButton.Click   += NumberButtonClick;
            eightButton.Click   += NumberButtonClick;
            nineButton.Click    += NumberButtonClick;
            zeroButton.Click    += NumberButtonClick;
            // The point and clear keys use lambdas because their handlers take no arguments; all
            // digit keys share one handler that reads the pressed key's text.
            dotButton.Click     += (s, e) => DotButtonClicked();
            backSpaceButton.Click += (s, e) => ClearButtonClicked();
        }

        /// <summary>
        /// Empties the whole entry at once, not one character.
        /// </summary>
        private void ClearButtonClicked()
        {
            _leaveAmountTextView.Text = string.Empty;
        }

        /// <summary>
        /// Adds a point only if none is present, and puts a 0 first when the entry is empty: ""
        /// becomes "0.", "12" becomes "12.", and "12.5" stays unchanged.
        /// </summary>
        private void DotButtonClicked()
        {
            if (!_leaveAmountTextView.Text.Contains("."))
            {
                if(_leaveAmountTextView.Text == string.Empty)
                {
                    _leaveAmountTextView.Text += "0";
                }
                _leaveAmountTextView.Text += ".";
            }
        }

        private void NumberButtonClick(object sender, EventArgs e)
        {
            var button = sender as TextView;
            // Digits are counted with the point removed, so at most 13 digits fit; once 13 are
            // typed, further keys are ignored without a message.
            if (button.IsNotNullValue()
                && _leaveAmountTextView.Text.Replace(".", string.Empty).Length < 13)
            {
                if (!string.IsNullOrEmpty(_leaveAmountTextView.Text))
                {
                    // A lone "0" is replaced by the next non-zero digit, so "0" then 7 gives "7",
                    // while a second 0 is ignored. "0." is not a lone zero, so digits after the
                    // point append normally.
                    if (_leaveAmountTextView.Text.Equals("0"))
                    {
                        if (button.Text.Equals("0"))
                            return;
                        else
                            _leaveAmountTextView.Text = button.Text;
                    }
                    else
                    {
                        int decimalPosition = _leaveAmountTextView.Text.IndexOf(".");

                        if (decimalPosition >= 0)
                        {
                            // With the point at index p, text of length p+5 already holds four
                            // decimals: for "1.2345" p is 1 and the length is 6, so a fifth
                            // decimal is refused with a toast.
                            if (_leaveAmountTextView.Text.Length >= decimalPosition + DecimalPlacesAllowed + 1)
                            {
                                ShowToast($"Only {DecimalPlacesAllowed} decimal places allowed.");
                                return;
                            }
                        }
                        _leaveAmountTextView.Text += button.Text;
                    }  
                }
                else
                {
                    // After Clear the entry is empty, so the digit is appended as it is; a 0 here
                    // gives "0", and the lone-zero rule then handles further zeros.
                    _leaveAmountTextView.Text += button.Text;
                }
            }
        }

        private void ShowToast(string message)
        {
            // The toast appears only when the hosting activity is a BaseActivity.
            if (Activity is BaseActivity baseActivity)
            {
                baseActivity.ShowToastMessage(message);
            }
        }

        private void GetValuesFromBundle(Bundle bundle)
        {
            _leaveUnit = bundle.GetString("DialogTitle");
            // The amount is stored as a double under "Hours" and cast to decimal, defaulting to 0
            // when absent; the unit comes from "DialogTitle".
            _leaveAmount     = (decimal)bundle.GetDouble("Hours", 0);
        }
    }
}
