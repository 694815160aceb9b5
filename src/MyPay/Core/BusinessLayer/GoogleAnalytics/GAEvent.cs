/*
 * Holds one analytics event: its category, action and label, with no logic of its own.
 */
using MyPay.Core.BusinessLayer.GoogleAnalytics;

namespace MyPay.Core.BusinessLayer.GoogleAnalytics
{
    public class GAEvent
    {
        public GAEventCategory Category { get; set; }
        public GAEventAction Action { get; set; }
        public string Label { get; set; }
    }	
}
