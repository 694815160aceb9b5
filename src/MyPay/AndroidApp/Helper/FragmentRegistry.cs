using MyPay.AndroidApp.Fragments;

namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Which screen a detail screen goes back to, with the drawer item to select there.
    /// </summary>
    public static class FragmentRegistry
    {
        /// <summary>
        /// A new instance of the screen to go back to from current, or null when current has no
        /// fixed screen behind it.
        /// </summary>
        public static BaseFragment GetBackFragmentToShow(BaseFragment current, out string menuTitle)
        {
            switch (current)
            {
                case TimeSheetDetailFragment _:
                    menuTitle = "MY TIMESHEET";
                    return new MyTimeSheetFragment();

                case ApproveTimeSheetDetailFragment _:
                    menuTitle = "APPROVE TIMESHEET";
                    return new ApproveTimeSheetFragment();

                case LeaveRequestFragment leaveRequest when leaveRequest.Arguments.GetBoolean(MyPayArgument.IsMyLeave):
                    menuTitle = "MY LEAVE";
                    return new MyLeaveFragment();

                case LeaveRequestFragment _:
                    menuTitle = "APPROVE LEAVE";
                    return new ApproveLeaveFragment();

                case PayrollSetupFragment _:
                    menuTitle = "HOME";
                    return new LandingPageFragment();

                default:
                    menuTitle = null;
                    return null;
            }
        }
    }
}
