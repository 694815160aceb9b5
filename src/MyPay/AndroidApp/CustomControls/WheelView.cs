using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Pay-day wheel: the days left until pay day out of the days in the pay period. The number
    /// shown is given as the content description, e.g. "5 of 14 days left (Fortnightly)".
    /// </summary>
    public class WheelView : View
    {
        private const long AnimationDurationMillis = 1000;

        private string _payFrequency;
        private int _daysInPeriod;
        private int _daysRemaining;
        private int _daysShown;

        public WheelView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WheelView(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        /// <summary>
        /// Shows the days left at once; StartAnimation runs the wheel to them again from a full
        /// period.
        /// </summary>
        public void SetDays(string payFrequency, int daysInPeriod, int daysRemaining)
        {
            _payFrequency = payFrequency;
            _daysInPeriod = daysInPeriod;
            _daysRemaining = Math.Min(daysRemaining, daysInPeriod);
            ShowDays(_daysRemaining);
        }

        /// <summary>
        /// Counts the days down from the whole period to the days left.
        /// </summary>
        public void StartAnimation()
        {
            var animator = ValueAnimator.OfInt(_daysInPeriod, _daysRemaining);
            animator.Update += (sender, e) => ShowDays((int)e.Animation.AnimatedValue);
            animator.SetDuration(AnimationDurationMillis);
            animator.Start();
        }

        private void ShowDays(int days)
        {
            _daysShown = days;
            ContentDescription = $"{_daysShown} of {_daysInPeriod} days left ({_payFrequency})";
        }
    }
}
