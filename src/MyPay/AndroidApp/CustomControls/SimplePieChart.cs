using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Small pie showing one share of a whole: a circle with the share's slice.
    /// </summary>
    public class SimplePieChart : View
    {
        private readonly Paint _wholePaint = new Paint(PaintFlags.AntiAlias) { Color = Color.LightGray };
        private readonly Paint _sharePaint = new Paint(PaintFlags.AntiAlias) { Color = Color.Red };
        private float _percentage;

        public SimplePieChart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SimplePieChart(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        /// <summary>
        /// The share is a fraction, e.g. 0.03 for 3%; values outside 0 to 1 are clamped.
        /// </summary>
        public void SetData(float percentage)
        {
            _percentage = Math.Clamp(percentage, 0f, 1f);
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            var radius = Math.Min(Width, Height) / 2f;
            var centreX = Width / 2f;
            var centreY = Height / 2f;
            canvas.DrawCircle(centreX, centreY, radius, _wholePaint);
            canvas.DrawArc(new RectF(centreX - radius, centreY - radius, centreX + radius, centreY + radius), 0, 360f * _percentage, true, _sharePaint);
        }
    }
}
