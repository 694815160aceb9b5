/*
 * Event data that carries a view, a float slide offset and an integer state, sent with an
 * EventArgs-based event.
 */
using System;
using Android.Views;

namespace MyPay.AndroidApp.Helper
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }

        public float SlideOffset { get; set; }

        #pragma warning disable 1591 // Disable warning for missing comment
        public int NewState { get; set; }
        #pragma warning restore 1591
    }
}
