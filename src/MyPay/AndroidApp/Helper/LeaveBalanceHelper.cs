/*
 * Shows the leave balance dialog through the given fragment's child fragment manager, and passes
 * the serialised summary text under the SummaryInfo argument key.
 */
using AndroidX.Fragment.App;
using Android.OS;
using MyPay.AndroidApp.Fragments.Dialogs;

namespace MyPay.AndroidApp.Helper
{
	public static class LeaveBalanceHelper
	{
		public static void ShowLeaveBalances(Fragment fragment, string serialisedSummaryInfo)
		{
			DialogFragment dialogFragment = new LeaveBalanceDialogFragment();

			var bundle = new Bundle();
			bundle.PutString("SummaryInfo", serialisedSummaryInfo);
			dialogFragment.Arguments = bundle;

			FragmentTransaction transaction = fragment.ChildFragmentManager.BeginTransaction();
			// Added by tag with no container view.
			transaction.Add(dialogFragment, "LeaveBalanceDialog");
			transaction.Commit();
		}
	}
}
