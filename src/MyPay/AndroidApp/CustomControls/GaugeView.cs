using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MyPay.Common.Model.Summary;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Annual-leave gauge: a half-circle scale with a pointer from its centre. The scale runs
    /// from 0 to 100 with the entitlement at the split value (96), so a balance above the
    /// entitlement moves the pointer into the last part of the scale.
    /// </summary>
    public class GaugeView : View
    {
        private const int ScaleEnd = 100;
        private const long AnimationDurationMillis = 1000;
        private const float ScaleWidth = 12f;

        private readonly Paint _scalePaint = new Paint(PaintFlags.AntiAlias) { Color = Color.LightGray, StrokeWidth = ScaleWidth };
        private readonly Paint _pointerPaint = new Paint(PaintFlags.AntiAlias) { StrokeWidth = ScaleWidth / 2 };
        private decimal _balance;
        private decimal _entitlement;
        private int _pointerPosition;

        public GaugeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GaugeView(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        /// <summary>
        /// Keeps the new values; the pointer stays where it is until MoveGaugePointer.
        /// </summary>
        public void UpdateData(AnnualLeaveInfo annualLeaveInfo)
        {
            _balance = annualLeaveInfo.Balance;
            _entitlement = annualLeaveInfo.Entitlement;
        }

        public void MoveGaugePointer(bool animate)
        {
            var target = GetPointerTarget();
            if (!animate)
            {
                ShowPointer(target);
                return;
            }

            var animator = ValueAnimator.OfInt(_pointerPosition, target);
            animator.Update += (sender, e) => ShowPointer((int)e.Animation.AnimatedValue);
            animator.SetDuration(AnimationDurationMillis);
            animator.Start();
        }

        /// <summary>
        /// With no entitlement, any balance stands at the split value.
        /// </summary>
        private int GetPointerTarget()
        {
            if (_balance <= 0)
            {
                return 0;
            }
            if (_entitlement <= 0)
            {
                return UIConstants.DefaultGaugeViewEntitlementSplitValue;
            }
            var position = _balance / _entitlement * UIConstants.DefaultGaugeViewEntitlementSplitValue;
            return (int)Math.Round(Math.Min(position, ScaleEnd));
        }

        private void ShowPointer(int position)
        {
            _pointerPosition = position;
            Invalidate();
        }

        /// <summary>
        /// The scale runs clockwise over the top half, from the left at 0 to the right at 100.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            var radius = Math.Min(Width, Height) / 2f - ScaleWidth / 2;
            var centreX = Width / 2f;
            var centreY = Height / 2f;
            _scalePaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(new RectF(centreX - radius, centreY - radius, centreX + radius, centreY + radius), 180, 180, false, _scalePaint);
            var angle = Math.PI * (1 + (double)_pointerPosition / ScaleEnd);
            canvas.DrawLine(centreX, centreY, centreX + radius * (float)Math.Cos(angle), centreY + radius * (float)Math.Sin(angle), _pointerPaint);
        }
    }
}
