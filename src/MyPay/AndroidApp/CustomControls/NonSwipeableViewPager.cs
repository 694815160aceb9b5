/*
 * A ViewPager that neither handles nor intercepts touches, so users cannot swipe between pages and
 * page changes must come from code.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace MyPay.AndroidApp.CustomControls
{
    public class NonSwipeableViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        public NonSwipeableViewPager(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public NonSwipeableViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnTouchEvent(MotionEvent e) => false;
        /// <summary>
        /// Returning false leaves touches to the pages' own children, so taps inside a page still
        /// work.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }
}
