using System.Linq;
using Android.App;
using Android.Widget;

namespace MyPayAndroid
{
    /// <summary>
    /// Base of the app's expandable lists. It keeps which groups are open, as the list reports
    /// through UpdateGroupStatus, so it can tell the height the list needs to show every group
    /// header and the children of the open groups without scrolling.
    /// </summary>
    public abstract class MyPayExpandableListAdapter : BaseExpandableListAdapter
    {
        protected readonly Activity _context;
        private readonly bool[] _groupExpanded;
        private readonly int _dividerHeight;
        private readonly int _headerHeight;
        private readonly int _childHeight;

        /// <summary>
        /// The divider height is in pixels, as the list gives it; the row heights are in dp.
        /// </summary>
        protected MyPayExpandableListAdapter(Activity context, int groupCount, int dividerHeight, int headerHeightDp, int childHeightDp)
        {
            _context = context;
            _groupExpanded = new bool[groupCount];
            _dividerHeight = dividerHeight;
            var density = context.Resources.DisplayMetrics.Density;
            _headerHeight = (int)(headerHeightDp * density + 0.5f);
            _childHeight = (int)(childHeightDp * density + 0.5f);
        }

        /// <summary>
        /// Height in pixels of all group headers, the children of the open groups and the
        /// dividers between those rows.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                var groups = _groupExpanded.Length;
                var children = Enumerable.Range(0, groups).Where(g => _groupExpanded[g]).Sum(GetChildrenCount);
                var rows = groups + children;
                return groups * _headerHeight + children * _childHeight + System.Math.Max(rows - 1, 0) * _dividerHeight;
            }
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
