/*
 * Groups payslip lines by their Category, in the order each category first appears, and answers
 * lookups by group index and by line index within a group. The constructor builds all state in one
 * pass: a list of lines per category, a running ComponentAmount total per category, and an
 * index-to-category map. Every getter goes through that index map, so an unknown group position
 * yields zero, null or an empty string instead of throwing.
 */
using System.Collections.Generic;
using MyPay.Common.Model.Payslip;

namespace MyPay.AndroidApp.Controls.PayslipDetails
{
	public class PayComponentDataHelper
	{

		/// <summary>
		/// Lines per category, each list kept in input order.
		/// </summary>
		private readonly Dictionary<ComponentCategoryGroup, List<PayslipLine>> _linesByGroup;
		private readonly Dictionary<ComponentCategoryGroup, decimal> _groupTotal;
		private readonly Dictionary<int, ComponentCategoryGroup> _groupByPosition;
		
		public PayComponentDataHelper(IList<PayslipLine> lines)
		{
			_linesByGroup = new Dictionary<ComponentCategoryGroup, List<PayslipLine>>();
			_groupTotal = new Dictionary<ComponentCategoryGroup, decimal>();

			// map the key to the _linesByGroup
			_groupByPosition = new Dictionary<int, ComponentCategoryGroup>();

			// Next index to hand out. It advances only when a new category is seen, so categories
			// A, B, A with amounts 10, 5, 2 give 0 → A (2 lines, total 12) and 1 → B (1 line,
			// total 5).
			int groupPos = 0;
			foreach (var line in lines)
			{
				if (!_linesByGroup.ContainsKey(line.Category))
				{
					_linesByGroup[line.Category] = new List<PayslipLine>();
					_groupByPosition[groupPos] = line.Category;
					groupPos++;
				}
				_linesByGroup[line.Category].Add(line);


				// The first line of a category starts its total at zero before the amount is
				// added.
				if (!_groupTotal.ContainsKey(line.Category))
				{
					_groupTotal[line.Category] = default(decimal);
				}
				_groupTotal[line.Category] += line.ComponentAmount;
			}


		}

		public int GetGroupCount()
        {
			return _linesByGroup.Keys.Count;
        }

		public PayslipLine GetChild(int groupPosition, int childPosition)
		{
			if (_groupByPosition.ContainsKey(groupPosition))
			{
				var key = _groupByPosition[groupPosition];
				// A child position past the group's last line gives null.
				if (_linesByGroup[key].Count > childPosition)
					return _linesByGroup[key][childPosition];
			}
			return null;
		}

		public int GetChildrenCount(int groupPosition)
        {
			// groupPosition should "band" the _linesByGroup values
			if (_groupByPosition.ContainsKey(groupPosition))
			{
				var key = _groupByPosition[groupPosition];
				return _linesByGroup[key].Count;
			}

			return 0;

		}

		public string GetGroupText(int groupPosition)
        {
			if (_groupByPosition.ContainsKey(groupPosition))
				return _groupByPosition[groupPosition].Name;

			return string.Empty;
		}

		public decimal GetGroupTotal(int groupPosition)
        {
			if (_groupByPosition.ContainsKey(groupPosition))
            {
				var key = _groupByPosition[groupPosition];
				return _groupTotal[key];

            }
			return 0.0M;
        }


	}
}
