/*
 * Text view for spinner items: its text is drawn in Roboto Regular from the app's assets, and a
 * down arrow is drawn after the text. Both are set up by each Context constructor, and the JNI
 * handle constructor sets neither.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using System;

namespace MyPay.AndroidApp.CustomControls
{
    public class RegularSpinnerText : TextView
    {
        public RegularSpinnerText(Context context) : base(context)
        {
            InitTypeface(context);
        }

        public RegularSpinnerText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitTypeface(context);
        }

        public RegularSpinnerText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitTypeface(context);
        }

        public RegularSpinnerText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) 
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitTypeface(context);
        }

        public RegularSpinnerText(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        private void InitTypeface(Context context)
        {
            // Same asset path as MyPayRegularEditText.TypefaceFileName, written out again here.
            var typeface = Typeface.CreateFromAsset(context.Assets, "fonts/Roboto-Regular.ttf");
            SetTypeface(typeface, TypefaceStyle.Normal);

            // The arrow fills the right-hand drawable slot at its intrinsic size, and the other
            // three slots are emptied. GetDrawable is given a null theme, so theme attributes
            // inside the drawable are not resolved.
            SetCompoundDrawablesWithIntrinsicBounds(null, null, ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.arrow_down, null), null);
        }
    }
}
