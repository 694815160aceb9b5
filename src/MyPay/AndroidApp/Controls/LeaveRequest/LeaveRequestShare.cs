/*
 * Builds a plain-text summary of the leave requests on the currently selected tab and hands it to
 * the system share chooser. The tab index comes from HomeActivity.CurrentTabPosition. The lines
 * come from static per-status dictionaries on LeavePageFragment, which must therefore be filled
 * before sharing.
 */
using Android.Content;
using AndroidX.Fragment.App;
using MyPay.AndroidApp.Fragments;
using System.Collections.Generic;
using System.Text;

namespace MyPay.AndroidApp.Controls.LeaveRequest
{
    public class LeaveRequestShare
    {
        private Fragment _fragment;
        /// <summary>
        /// Tab indices are 0 for pending, 1 for approved and 2 for withdrawn. Any other index
        /// shares only the opening sentence.
        /// </summary>
        const int PENDING = 0;
        const int APPROVED = 1;
        const int WITHDRAWN = 2;

        public LeaveRequestShare(Fragment fragment)
        {
            _fragment = fragment;
        }
        public void ShareLeaveRequest(bool isMyLeave)
        {
            string shareBodyText = ConvertDataForShare(isMyLeave);
            HomeActivity.BackFromShare = true;
            Intent sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.SetType("text/plain");
            sharingIntent.PutExtra(Intent.ExtraSubject, "Upcoming Leave");
            sharingIntent.PutExtra(Intent.ExtraText, shareBodyText);
            sharingIntent.PutExtra(Intent.ExtraTitle, "Upcoming Leave");
            _fragment.StartActivity(Intent.CreateChooser(sharingIntent, "Sharing Options"));
        }

        private string ConvertDataForShare(bool isMyLeave)
        {
            StringBuilder shareBodyText;
            // The opening sentence says "my" leave only when the user is sharing their own leave.
            if (isMyLeave)
            {
                shareBodyText = new StringBuilder("Please note my upcoming leave on the following date(s):" + System.Environment.NewLine);
            }
            else
            {
                shareBodyText = new StringBuilder("Please note upcoming leave on the following date(s):" + System.Environment.NewLine);
            }

            if (HomeActivity.CurrentTabPosition == PENDING)
            {
                AddDataToShareText(LeavePageFragment.PendingLeaveRequests, shareBodyText, isMyLeave);
            }
            else if (HomeActivity.CurrentTabPosition == APPROVED)
            {
                AddDataToShareText(LeavePageFragment.ApprovedLeaveRequests, shareBodyText, isMyLeave);
            }
            else if (HomeActivity.CurrentTabPosition == WITHDRAWN)
            {
                AddDataToShareText(LeavePageFragment.WithdrawnLeaveRequests, shareBodyText, isMyLeave);
            }
            return shareBodyText.ToString();
        }

        private void AddDataToShareText(Dictionary<string, List<string>> listLeaveRequestByStatus, StringBuilder shareBodyText, bool isMyLeave)
        {
            // For other people's leave, each group key is written as a heading line above its
            // entries; for the user's own leave, only the entries are written. Example: a key with
            // two date lines gives three lines in the first case and two in the second.
            foreach (var leaveGroupData in listLeaveRequestByStatus)
            {
                if (!isMyLeave)
                {
                    shareBodyText.AppendLine(leaveGroupData.Key);
                }

                foreach (var item in leaveGroupData.Value)
                {

                    shareBodyText.AppendLine(item);
                }
            }
        }
    }
}
