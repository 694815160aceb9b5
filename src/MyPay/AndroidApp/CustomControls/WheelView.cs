using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Pay-day wheel: an arc for the days left until pay day out of the days in the pay period,
    /// with the number of days left in its middle.
    /// </summary>
    public class WheelView : View
    {
        private const long AnimationDurationMillis = 1000;
        private const float ArcWidth = 12f;

        private readonly Paint _arcPaint = new Paint(PaintFlags.AntiAlias) { Color = Color.Red, StrokeWidth = ArcWidth };
        private readonly Paint _textPaint = new Paint(PaintFlags.AntiAlias) { TextAlign = Paint.Align.Center };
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
            Invalidate();
        }

        /// <summary>
        /// Nothing is drawn until the days are set.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (_daysInPeriod == 0)
            {
                return;
            }
            var radius = Math.Min(Width, Height) / 2f - ArcWidth / 2;
            var centreX = Width / 2f;
            var centreY = Height / 2f;
            _arcPaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(new RectF(centreX - radius, centreY - radius, centreX + radius, centreY + radius), 0, 360f * _daysShown / _daysInPeriod, false, _arcPaint);
            _textPaint.TextSize = radius / 2;
            canvas.DrawText(_daysShown.ToString(), centreX, centreY + _textPaint.TextSize / 3, _textPaint);
        }
    }
}
