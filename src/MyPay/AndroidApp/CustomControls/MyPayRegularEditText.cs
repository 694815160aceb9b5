/*
 * Edit text whose text is drawn in the Roboto Regular font from the app's assets. Every
 * constructor that takes a Context loads the font, and the JNI handle constructor skips it. The
 * asset path is a public constant holding the same path RegularSpinnerText writes out.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MyPay.AndroidApp.CustomControls
{
    public class MyPayRegularEditText : EditText
    {
        public const string TypefaceFileName = "fonts/Roboto-Regular.ttf";

        public MyPayRegularEditText(Context context) : base(context)
        {
            InitTypeface(context);
        }

        public MyPayRegularEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitTypeface(context);
        }

        public MyPayRegularEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitTypeface(context);
        }

        public MyPayRegularEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitTypeface(context);
        }

        /// <summary>
        /// Wraps an existing Java instance without loading the font.
        /// </summary>
        public MyPayRegularEditText(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        private void InitTypeface(Context context)
        {
            // A fresh typeface is created from the asset file for every edit text constructed.
            var typeface = Typeface.CreateFromAsset(context.Assets, TypefaceFileName);
            this.SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
