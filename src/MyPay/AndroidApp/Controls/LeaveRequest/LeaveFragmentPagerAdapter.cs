/*
 * Pages through the fixed array of fragments given at construction. Each tab title is the
 * LeaveRequestStatus argument string of that tab's fragment.
 */
using System;
using AndroidX.Fragment.App;

namespace MyPay.AndroidApp.Controls.LeaveRequest
{
    public class LeaveFragmentPagerAdapter : FragmentStatePagerAdapter
    {
        private readonly Fragment[] _fragments;

        public LeaveFragmentPagerAdapter(FragmentManager fm, params Fragment[] fragments) : base(fm)
        {
            _fragments = fragments;
        }

        public override int Count => _fragments.Length;
        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // An empty array or a position past the end gets an empty title. A fragment in range
            // is expected to carry Arguments.
            if (_fragments.Length == 0 || position> _fragments.Length -1)
            {
                return new Java.Lang.String();
            }
            return new Java.Lang.String(GetItem(position).Arguments.GetString("LeaveRequestStatus"));
        }
    }
}
