/*
 * A dialog listing leave balances. The summary is read as JSON from the "SummaryInfo" argument,
 * and its leave summaries feed a LeaveDataListAdapter bound to the list view. Without that
 * argument the list gets no adapter, and the dialog shows only its title.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MyPay.AndroidApp.Controls.LeaveBalance;
using Newtonsoft.Json;
using System.Collections.Generic;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    public class LeaveBalanceDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public const string FragmentTag = "LeaveBalanceDialog";

        private ListView _leaveBalancesListView;

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            Common.Model.Summary.SummaryInfo summaryInfo = null;

            if (Arguments != null
                && Arguments.ContainsKey("SummaryInfo"))
            {
                // The whole SummaryInfo is deserialized, but only its LeaveSummaries are used
                // here.
                summaryInfo = JsonConvert.DeserializeObject<Common.Model.Summary.SummaryInfo>
                                (Arguments.GetString("SummaryInfo"));
            }

            View view = Activity.LayoutInflater.Inflate(Resource.Layout.lb_dialog, null);
            _leaveBalancesListView = view.FindViewById<ListView>(Resource.Id.leaveBalancesListView);

            if(summaryInfo != null)
                SetupLeaveBalancesList(summaryInfo.LeaveSummaries);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);
            builder.SetTitle("Leave Balances");

            return builder.Create();
        }      

        private void SetupLeaveBalancesList(IList<Common.Model.LeaveBalance.LeaveTypeSummary> leaveBalances)
        {
            // The cast requires the hosting activity to be a BaseActivity; any other activity
            // makes it throw InvalidCastException.
            _leaveBalancesListView.Adapter = new LeaveDataListAdapter(leaveBalances, (BaseActivity)Activity);
        }
    }
}
