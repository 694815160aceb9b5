using MyPay.Common.Model.PersonalDetails;
using System.Collections.Generic;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    /// <summary>
    /// Flattens a list of form controls into indexed groups and their children; only Group controls
    /// that have a child list are used.
    /// </summary>
    public class ProfileDataHelper
    {
        private readonly IDictionary<string, List<FormControlViewModel>> _childrenByGroupName;
        private readonly IDictionary<int, FormControlViewModel> _groupByPosition;

        public ProfileDataHelper(IList<FormControlViewModel> controls)
        {
            _childrenByGroupName = new Dictionary<string, List<FormControlViewModel>>();
            _groupByPosition = new Dictionary<int, FormControlViewModel>();

            // Positions count only groups that were kept, so skipped controls leave no gaps.
            int groupCount = 0;
            foreach (FormControlViewModel model in controls)
            {
                // do not bind if model is a panel. all should be groups
                if (!model.Type.Equals(FormControlViewModel.ControlType.Group) || model.Controls == null)
                {
                    continue;
                }

                // Groups with the same Name share one child list; the children of each are
                // appended in order. Only the first group of a name takes a position, so there is
                // one position for each name that GetGroupCount counts.
                if (!_childrenByGroupName.ContainsKey(model.Name))
                {
                    _childrenByGroupName[model.Name] = new List<FormControlViewModel>();
                    _groupByPosition[groupCount] = model;
                    groupCount++;
                }

                foreach (FormControlViewModel child in model.Controls)
                {
                    _childrenByGroupName[model.Name].Add(child);
                }
            }
        }

        public int GetGroupCount()
        {
            return _childrenByGroupName.Keys.Count;
        }

        /// <summary>
        /// Returns null for an unknown group or a child index past the end.
        /// </summary>
        public FormControlViewModel GetChild(int groupPosition, int childPosition)
        {
            if (_groupByPosition.ContainsKey(groupPosition))
            {
                FormControlViewModel groupModel = _groupByPosition[groupPosition];
                List<FormControlViewModel> childModelList = _childrenByGroupName[groupModel.Name];

                if (childModelList.Count > childPosition)
                {
                    //returns children from the position
                    return childModelList[childPosition];
                }
            }
            return null;
        }

        public int GetChildrenCount(int groupPosition)
        {
            if (_groupByPosition.ContainsKey(groupPosition))
            {
                FormControlViewModel groupModel = _groupByPosition[groupPosition];
                return _childrenByGroupName[groupModel.Name].Count;
            }
            return 0;
        }

        public string GetGroupText(int position)
        {
            if (_groupByPosition.ContainsKey(position))
            {
                return _groupByPosition[position].Name;
            }

            return string.Empty;
        }
    }
}
