using System.Collections.Generic;
using MyPay.Common.Model.Payslip;

namespace MyPay.AndroidApp.Controls.PayslipDetails
{
	/// <summary>
	/// Groups payslip lines by category in first-seen order, so group positions follow the order of
	/// the input list, e.g. lines in categories A, B, A give group 0 = A with two lines and group 1
	/// = B.
	/// </summary>
	public class PayComponentDataHelper
	{

		private readonly Dictionary<ComponentCategoryGroup, List<PayslipLine>> _dictionary;
		private readonly Dictionary<ComponentCategoryGroup, decimal> _groupTotal;
		private readonly Dictionary<int, ComponentCategoryGroup> _groupDictionary;
		
		public PayComponentDataHelper(IList<PayslipLine> newList)
		{
			_dictionary = new Dictionary<ComponentCategoryGroup, List<PayslipLine>>();
			_groupTotal = new Dictionary<ComponentCategoryGroup, decimal>();

			// map the key to the _dictionary
			_groupDictionary = new Dictionary<int, ComponentCategoryGroup>();

			// Next group position to hand out; it rises only when a new category is seen, so
			// positions stay dense from 0 to count minus 1.
			int groupPos = 0;
			foreach (var line in newList)
			{
				if (!_dictionary.ContainsKey(line.Category))
				{
					_dictionary[line.Category] = new List<PayslipLine>();
					_groupDictionary[groupPos] = line.Category;
					groupPos++;
				}
				_dictionary[line.Category].Add(line);


				// The first line of a category starts its total at zero, so the subtotal is the
				// plain sum of that category's amounts, e.g. 100 and -20 give 80.
				if (!_groupTotal.ContainsKey(line.Category))
				{
					_groupTotal[line.Category] = default(decimal);
				}
				_groupTotal[line.Category] += line.ComponentAmount;
			}


		}

		public int GetGroupCount()
        {
			return _dictionary.Keys.Count;
        }

		/// <summary>
		/// Returns null for an unknown group or a child index past the end, instead of throwing.
		/// </summary>
		public PayslipLine GetChild(int groupPosition, int childPosition)
		{
			if (_groupDictionary.ContainsKey(groupPosition))
			{
				var key = _groupDictionary[groupPosition];
				if (_dictionary[key].Count > childPosition)
					return _dictionary[key][childPosition];
			}
			return null;
		}

		public int GetChildrenCount(int groupPosition)
        {
			// groupPosition should "band" the _dictionary values
			if (_groupDictionary.ContainsKey(groupPosition))
			{
				var key = _groupDictionary[groupPosition];
				return _dictionary[key].Count;
			}

			return 0;

		}

		public string GetGroupText(int groupPosition)
        {
			if (_groupDictionary.ContainsKey(groupPosition))
				return _groupDictionary[groupPosition].Name;

			return string.Empty;
		}

		/// <summary>
		/// An unknown group position gives a zero total rather than an exception.
		/// </summary>
		public decimal GetGroupTotal(int groupPosition)
        {
			if (_groupDictionary.ContainsKey(groupPosition))
            {
				var key = _groupDictionary[groupPosition];
				return _groupTotal[key];

            }
			return 0.0M;
        }


	}
}
