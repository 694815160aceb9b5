/*
 * Text view whose text is drawn in the Roboto Medium font loaded from the app's assets. Every
 * constructor that takes a Context loads the font, and the JNI handle constructor does not.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MyPay.AndroidApp.CustomControls
{
    public class MyPayMediumTextView : TextView
    {
        private const string TypefaceFileName = "fonts/Roboto-Medium.ttf";

        public MyPayMediumTextView(Context context) : base(context)
        {
            InitTypeface(context);
        }

        public MyPayMediumTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitTypeface(context);
        }

        public MyPayMediumTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitTypeface(context);
        }

        public MyPayMediumTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitTypeface(context);
        }

        /// <summary>
        /// Wraps an existing Java instance, so no font is loaded here.
        /// </summary>
        public MyPayMediumTextView(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        private void InitTypeface(Context context)
        {
            // A new typeface is created from the asset for each view that is built.
            var typeface = Typeface.CreateFromAsset(context.Assets, TypefaceFileName);
            // Normal style draws the loaded medium face as it is, with no synthetic bold or
            // italic.
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
