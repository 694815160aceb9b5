using System.Collections.Generic;
using System.Linq;
using MyPay.Common.Model.HR;

namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Indexes a form's top-level controls as sections for a two-level list, with Rich Text and
    /// Hyperlink controls stripped from every nested group.
    /// </summary>
    public class EditProfileDataHelper
    {
        IList<ControlViewModel> _profileData;
        protected Dictionary<int, ControlViewModel> _groupSectionMap = new Dictionary<int, ControlViewModel>();

        public EditProfileDataHelper(FormViewModel form)
        {
            _profileData = form.Controls;
            // Controls are stripped before indexing, so child counts and positions never include
            // Rich Text or Hyperlink entries.
            foreach (var item in _profileData)
            {
                RemoveControls(item);
            }

            // Section keys run 0..n-1 in the order of the form's controls, so a list position maps
            // directly to a key.
            int section = 0;
            foreach (ControlViewModel item in _profileData)
            {
                _groupSectionMap.Add(section, item);
                section++;
            }
        }

        /// <summary>
        /// Recurses only into children of type "Group". A control passed in is never removed
        /// itself, only its descendants.
        /// </summary>
        private void RemoveControls(ControlViewModel groupControl)
        {
            if (groupControl.Controls == null || groupControl.Controls.Count == 0)
            {
                return;
            }

            for (int i = 0; i < groupControl.Controls.Count; i++)
            {
                var item = groupControl.Controls[i];
                if (item.ControlType == "Group")
                {
                    RemoveControls(item);
                }
                else if (item.ControlType == "Rich Text" || item.ControlType == "Hyperlink")
                {
                    groupControl.Controls.RemoveAt(i);
                    // After RemoveAt the next item shifts into slot i. Stepping back keeps it from
                    // being skipped, e.g. two Hyperlinks in a row are both removed.
                    i--;
                }

            }
        }

        /// <summary>
        /// Gets all the controls of the section in list format
        /// </summary>
        /// <returns>List of Controls</returns>
        public IList<ControlViewModel> GetAllGroup()
        {
            return _groupSectionMap.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Gets the total count of groups.
        /// </summary>
        /// <returns>Section item count</returns>
        public int GetGroupCount()
        {
            return _groupSectionMap.Keys.Count;
        }

        /// <summary>
        /// Gets the child at the specified group and child position. This is called when child item is selected to get the underlying item
        /// </summary>
        /// <returns>The child.</returns>
        /// <param name="groupPosition">Group position.</param>
        /// <param name="childPosition">Child position.</param>
        public ControlViewModel GetChild(int groupPosition, int childPosition)
        {
            // Returns null for an unknown group or a child position at or beyond the count.
            if (_groupSectionMap.ContainsKey(groupPosition))
            {
                var controls = _groupSectionMap[groupPosition].Controls;
                if (controls.Count > childPosition)
                {
                    return controls[childPosition];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the section name text.
        /// </summary>
        /// <returns>The group text.</returns>
        /// <param name="groupPosition">Group position.</param>
        public string GetGroupText(int groupPosition)
        {
            // Uses the dictionary indexer, so an unknown position throws KeyNotFoundException.
            return _groupSectionMap[groupPosition].Label;
        }

        /// <summary>
        /// Gets the children count for section.
        /// </summary>
        /// <returns>The children count.</returns>
        /// <param name="groupPosition">Group position of section.</param>
        public int GetChildrenCount(int groupPosition)
        {
            return _groupSectionMap[groupPosition].Controls.Count;
        }

        /// <summary>
        /// Used to get the section group of child item. This will be called when children item is clicked and section row needs to be toggled. 
        /// </summary>
        /// <returns>The group count.</returns>
        /// <param name="item">Child Item</param>
        public int GetGroupOfChild(ControlViewModel item)
        {
            // Matches by Label only, so the first group holding a child with the same label wins.
            // Returns 0 when nothing matches, the same value as the first group.
            return _groupSectionMap.SelectMany(groupControl => groupControl.Value.Controls, (groupControl, childControl) => new { groupControl, childControl })
                .Where(pair => pair.childControl.Label == item.Label).Select(pair => pair.groupControl.Key).FirstOrDefault();
        }
    }
}
