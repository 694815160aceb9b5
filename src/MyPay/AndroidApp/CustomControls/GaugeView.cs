using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MyPay.Common.Model.Summary;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Annual-leave gauge. The scale runs from 0 to 100 with the entitlement at the split value
    /// (96), so a balance above the entitlement moves the pointer into the last part of the
    /// scale. The state is given as the content description, e.g. "12.5 of 20 Days, pointer at
    /// 60".
    /// </summary>
    public class GaugeView : View
    {
        private const int ScaleEnd = 100;
        private const long AnimationDurationMillis = 1000;

        private decimal _balance;
        private decimal _entitlement;
        private string _unit;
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
            _unit = annualLeaveInfo.Unit;
            ShowPointer(_pointerPosition);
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
            ContentDescription = $"{_balance:0.##} of {_entitlement:0.##} {_unit}, pointer at {_pointerPosition}";
        }
    }
}
