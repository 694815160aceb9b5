/*
 * Flattens a tree of cost boxes depth-first into a list of active leaf boxes and reports whether
 * any leaf anywhere in the tree is inactive. The caller supplies the list, and results are
 * appended to it, so it must not be null. Each recursive call appends to that same list.
 */
using System.Collections.Generic;
using MyPay.Core.BusinessLayer.Model.TimeSheet;

namespace MyPay.Core.BusinessLayer.Helper
{
    public static class CostingHelper
    {
        public static bool FlattenAndFilterInactive(IList<ChildrenModel> listChildrenModel, ref IList<ChildrenModel> filteredList)
        {
            var hasInactiveCostBox = false;
            foreach (ChildrenModel childrenModel in listChildrenModel)
            {
                // A node with no children (null per IsNullValue, or an empty list) ends a branch;
                // only such nodes can be kept.
                if (childrenModel.Children.IsNullValue()
                    || childrenModel.Children.Count == 0)
                {
                    // A childless node not flagged as a leaf cost box is skipped: it neither
                    // enters the list nor affects the result.
                    if (childrenModel.IsLeafCostBox)
                    {
                        // Inactive leaves set the flag but are left out; leaves A (active) and B
                        // (inactive) under one parent add only A and return true.
                        hasInactiveCostBox = hasInactiveCostBox || childrenModel.Inactive;

                        if (!childrenModel.Inactive)
                        {
                            filteredList.Add(childrenModel);
                        }
                    }
                }
                else
                {
                    //Recursive call for any descendant costbox
                    if (FlattenAndFilterInactive(childrenModel.Children, ref filteredList))
                    {
                        // An inactive leaf at any depth sets the flag all the way up, while active
                        // leaves from every branch keep collecting in the same list.
                        hasInactiveCostBox = true;
                    }
                }
            }
            return hasInactiveCostBox;
        }
    }
}
