/*
 * Shows a modal dialog where the user picks a reportee by typing into an autocomplete box fed by
 * the supplied adapter. On OK, the text is matched against reportee display names. A match stores
 * the person id and name in the public properties and reports true to the callback. A miss reports
 * false and opens an error dialog whose OK button reopens the picker with the same callback, so
 * one session may report false before a later true.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.OS;
using MyPay.Core.BusinessLayer.Model.ReporteeProfile;
using MyPay.Core;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    public class ReporteeShowDialog
    {
        public Activity ActivityContext { get; set; }
        public ArrayAdapter AutoAdapter { get; set; }
        public List<EmployeeReportee> ListData { get; set; }
        public string PersonId { get; set; }
        public string NameReportee { get; set; }

        public ReporteeShowDialog(Activity activityContext, ArrayAdapter autoAdapter, List<EmployeeReportee> listData)
        {
            ActivityContext = activityContext;
            AutoAdapter = autoAdapter;
            ListData = listData;
            PersonId = "";
            NameReportee = "";
        }

        public void ShowDialog(Action<bool> callback)
        {
            var dialogView = this.ActivityContext.LayoutInflater.Inflate(Resource.Layout.DialogTable, null);
            var autoAlert = dialogView.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_table);
            autoAlert.Adapter = AutoAdapter;

            // Below API level 21 (Lollipop) the builder uses a separate dialog style resource;
            // otherwise it uses the regular one.
            var alertBuilder = Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ?
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialogPreLollipop) :
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialog);
                            
      
            alertBuilder.SetView(dialogView);
            // Cancel only closes the dialog; the callback is not invoked, so the caller gets no
            // result for a cancel.
            alertBuilder.SetNeutralButton(Resource.String.text_cancel, (sender, e) =>
            {
                alertBuilder.Dispose();
                
            });
            alertBuilder.SetPositiveButton(Resource.String.text_ok, (sender, e) =>
            {
                var isValid = ValidateReportee(alertBuilder, autoAlert);
                if (!isValid)
                {
                    callback.Invoke(false);
                    alertBuilder.Dispose();
                    ShowErrorDialog(delegate(bool result) {callback(result);});
                }
                else
                {
                    callback.Invoke(true);
                    alertBuilder.Dispose();
                }
            });
            // Not cancelable, so the dialog closes only through its buttons.
            alertBuilder.SetCancelable(false);
            alertBuilder.Show();
        }

        public bool ValidateReportee(AlertDialog.Builder builder, AutoCompleteTextView autoAlert)
        {
             // Hides the soft keyboard before validating so it does not linger over the next
             // dialog.
             var inputMethodManager = (InputMethodManager) ActivityContext.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(autoAlert.WindowToken, HideSoftInputFlags.None);

             var isValid = false;
             if (ListData.IsNotNullValue())
             {
                foreach (var itemReportee in ListData)
                {
                    // Compares the trimmed input with each DisplayName, case-insensitively and as
                    // whole strings; the first match wins. Example: the input " team lead "
                    // matches "Team Lead" but not "Team Leader".
                    if (autoAlert.Text.Trim().ToLower().Equals(itemReportee.DisplayName.ToLower()))
                    {
                        isValid = true;
                        PersonId = itemReportee.PersonId.ToString();
                        NameReportee = itemReportee.DisplayName;
                        break;
                    }  
                }
             }
             // Empty input or no match returns false. PersonId and NameReportee then keep the
             // values from any earlier match.
             if (string.IsNullOrEmpty(autoAlert.Text) || !isValid)
             {
                 return false;
             }

             return true;
        }

       public void ShowErrorDialog(Action<bool> callback)
      {
            var dialogView = this.ActivityContext.LayoutInflater.Inflate(Resource.Layout.DialogMessageOk, null);

            var alertBuilder = Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ?
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialogPreLollipop) :
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialog);

            alertBuilder.SetView(dialogView);

            alertBuilder.SetPositiveButton(Resource.String.text_ok, (sender, e) =>
            {
                alertBuilder.Dispose();
                // Reopens the picker and passes the original callback on, so the result of the
                // retry reaches the same caller.
                ShowDialog(delegate (bool result){callback.Invoke(result);});
            });
            // Cancel here ends the session with no further callback; false has already been
            // reported.
            alertBuilder.SetNeutralButton(Resource.String.text_cancel, (sender, e) => {
                alertBuilder.Dispose();
                });
            alertBuilder.SetCancelable(false);      
            alertBuilder.Show();
        }
    }
}
