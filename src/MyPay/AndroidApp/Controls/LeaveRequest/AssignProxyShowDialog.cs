/*
 * Runs a modal dialog for picking a proxy: the user types into an autocomplete box fed by the
 * supplied adapter, and the positive button matches that text against the proxy list. A match
 * stores the person's id and display name in the public properties, which the caller can read once
 * the callback fires. A miss reports false and then shows an error dialog whose OK button reopens
 * the picker with the same callback. One session can therefore fire the callback several times,
 * for example false, then true after a successful retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.Model.AssignProxy;

namespace MyPay.AndroidApp.Controls.LeaveRequest
{
    public class AssignProxyShowDialog
    {
        public Activity ActivityContext { get; set; }
        public ArrayAdapter AutoAdapter { get; set; }
        public List<EmployeeAssignProxy> ListAssignProxy { get; set; }
        public string PersonId { get; set; }
        public string DisplayName { get; set; }
        public bool AssignProxySuccess { get; set; }
       
        public AssignProxyShowDialog(Activity activityContext, ArrayAdapter autoAdapter, List<EmployeeAssignProxy> listData)
        {
            ActivityContext = activityContext;
            AutoAdapter = autoAdapter;
            ListAssignProxy = listData;
            PersonId = "";
            DisplayName = "";
            AssignProxySuccess = false;
        }

        public void ShowDialogAssign(Action<bool> callback)
        {
            var dialogView = this.ActivityContext.LayoutInflater.Inflate(Resource.Layout.DialogTableProxy, null);
            var autoAlert = dialogView.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_tableproxy);
            autoAlert.Adapter = AutoAdapter;

            // Below API level 21 (Lollipop) the builder uses a separate dialog style resource;
            // otherwise it uses the regular one.
            var alertBuilder = Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ?
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialogPreLollipop) :
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialog);


            alertBuilder.SetView(dialogView);

            // Cancel also reports true, so the callback argument alone does not say whether a
            // proxy was chosen.
            alertBuilder.SetNeutralButton(Resource.String.text_cancel, (sender, e) =>
            {
                callback.Invoke(true);
                alertBuilder.Dispose();
            });
            alertBuilder.SetPositiveButton(Resource.String.text_delete, (sender, e) =>
            {
                if (!ValidateAssignProxy(alertBuilder, autoAlert))
                {
                    callback.Invoke(false);
                    alertBuilder.Dispose();
                    ShowErrorAssignDialog(delegate (bool result) {callback(result); });
                }
                else
                {
                    callback.Invoke(true);
                    AssignProxySuccess = false;
                    alertBuilder.Dispose();
                }
            });
            // Not cancelable, so the dialog can close only through one of its buttons and that
            // button's callback path.
            alertBuilder.SetCancelable(false);
            alertBuilder.Show();
        }

        public bool ValidateAssignProxy(AlertDialog.Builder builder, AutoCompleteTextView autoAlert)
        {
            // Hides the soft keyboard first so it does not stay on screen over whichever dialog
            // follows.
            var inputMethodManager = (InputMethodManager)ActivityContext.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(autoAlert.WindowToken, HideSoftInputFlags.None);

            var isValid = false;
            if (ListAssignProxy.IsNotNullValue())
            {
                // Compares the trimmed input with each entry's ToString(), case-insensitively and
                // as whole strings. The first match fills PersonId, DisplayName and
                // AssignProxySuccess. Example: the input " proxy a " matches an entry whose
                // ToString() is "Proxy A".
                var matches = ListAssignProxy.Where(x => autoAlert.Text.Trim().ToLower().Equals(x.ToString().ToLower()));
                foreach (var itemAssignProxy in matches)
                {
                    isValid = true;
                    AssignProxySuccess = true;
                    PersonId = itemAssignProxy.PersonId.ToString();
                    DisplayName = itemAssignProxy.ToString();
                    break;
                }
            }
            
            // An empty box or no match returns false. On no match, the properties keep whatever
            // values an earlier call stored.
            if (string.IsNullOrEmpty(autoAlert.Text) || !isValid)
            {
                return false;
            }

            return true;
        }

        public void ShowErrorAssignDialog(Action<bool> callback)
        {
            var dialogView = this.ActivityContext.LayoutInflater.Inflate(Resource.Layout.DialogMessageOk, null);

            var alertBuilder = Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ?
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialogPreLollipop) :
                                new AlertDialog.Builder(this.ActivityContext, Resource.Style.AlertDialog);

            alertBuilder.SetView(dialogView);

            // OK reopens the picker and passes the original callback on, so the result of the
            // retry reaches the same caller.
            alertBuilder.SetPositiveButton(Resource.String.text_ok, (sender, e) =>
            {
                alertBuilder.Dispose();
                ShowDialogAssign(delegate (bool result){callback.Invoke(result);});
            });
            // Cancel from the error dialog ends the session: it reports true and clears
            // AssignProxySuccess.
            alertBuilder.SetNeutralButton(Resource.String.text_cancel, (sender, e) => {
                callback.Invoke(true);
                AssignProxySuccess = false;
                alertBuilder.Dispose();
                });
            alertBuilder.SetCancelable(false);
            alertBuilder.Show();
        }
   }
}
