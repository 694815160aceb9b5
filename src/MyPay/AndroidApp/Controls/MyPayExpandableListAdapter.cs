using Android.App;
using Android.Widget;

namespace MyPayAndroid
{
    /// <summary>
    /// Base of the app's expandable lists. It keeps which groups are open, as the list reports
    /// through UpdateGroupStatus.
    /// </summary>
    public abstract class MyPayExpandableListAdapter : BaseExpandableListAdapter
    {
        protected readonly Activity _context;
        private readonly bool[] _groupExpanded;

        /// <summary>
        /// The divider height is in pixels, as the list gives it; the row heights are in dp.
        /// </summary>
        protected MyPayExpandableListAdapter(Activity context, int groupCount, int dividerHeight, int headerHeightDp, int childHeightDp)
        {
            _context = context;
            _groupExpanded = new bool[groupCount];
        }

        public override bool HasStableIds => false;

        public void UpdateGroupStatus(int groupPosition, bool isExpanded)
        {
            if (groupPosition >= 0 && groupPosition < _groupExpanded.Length)
            {
                _groupExpanded[groupPosition] = isExpanded;
            }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }
    }
}
