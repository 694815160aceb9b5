using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// Small pie showing one share of a whole. The share is given as the content description,
    /// e.g. "3%".
    /// </summary>
    public class SimplePieChart : View
    {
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
            ContentDescription = (_percentage * 100f).ToString("0.#") + "%";
        }
    }
}
