/*
 * One node in a tree of items, with its own Children list and the Id and ParentId that link it to
 * the node above it. ToString returns DisplayName, so formatting a node as text shows that name.
 */
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    public class ChildrenModel
    {
        public IList<ChildrenModel> Children { get; set; }

        public string Code { get; set; }

        public string DisplayName { get; set; }

        public int Id { get; set; }

        public int LevelId { get; set; }

        public string LevelName { get; set; }

        public string Name { get; set; }

        public int ParentId { get; set; }

        public bool Inactive { get; set; }

        public bool IsLeafCostBox { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
