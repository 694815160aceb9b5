/*
 * Text helpers: one joins inactive items into a single warning line, and the other cuts a cost box
 * path down to its last segment.
 */
using System.Collections.Generic;
using System.Linq;

namespace MyPay.Core.BusinessLayer.Helper
{
    public static class MessageHelper
    {
        /// <summary>
        /// {"Travel": {"X","Y"}, "Meal": {"Z"}} gives "Travel - X, Y, Meal - Z"; entries and their
        /// values share one separator, order follows the dictionary's enumeration, and an empty
        /// dictionary gives "".
        /// </summary>
        public static string CreateInactiveWarningMessage(Dictionary<string, HashSet<string>> inactiveItems)
        {
            var inactiveWarningsList = new List<string>();
                
            foreach (var inactiveItem in inactiveItems)
            {
                    inactiveWarningsList.Add(inactiveItem.Key + " - " + string.Join(", ", inactiveItem.Value));
            }

            return string.Join(", ", inactiveWarningsList);
        }

        public static bool GetCostingLeafName(string longName, string delimiter, out string shortName)
        {
            // LastIndexOf picks the deepest level: "Site -> Team" with "->" gives "Team" after
            // trimming; with no delimiter the method returns false and shortName is null.
            int startIndex = longName.LastIndexOf(delimiter);
            if (startIndex != -1)
            {
                shortName = longName.Substring(startIndex + delimiter.Length).Trim();
                return true;
            }
            shortName = null;
            return false;
        }
    }
}
