using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Helper;

namespace MyPay.AndroidApp.Controls
{
    /// <summary>
    /// Spinner adapter that shows each item's text in the app's Roboto Regular font, both in the
    /// spinner and in its drop-down list.
    /// </summary>
    public class MyPaySpinnerAdapter : ArrayAdapter
    {
        private readonly Typeface _typeface;

        public MyPaySpinnerAdapter(Context context, int textViewResourceId, Java.Lang.Object[] items)
            : base(context, textViewResourceId, items)
        {
            _typeface = FontHelper.RobotoRegular(context.Assets);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return ApplyTypeface(base.GetView(position, convertView, parent));
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return ApplyTypeface(base.GetDropDownView(position, convertView, parent));
        }

        private View ApplyTypeface(View view)
        {
            var textView = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView?.SetTypeface(_typeface, TypefaceStyle.Normal);
            return view;
        }
    }
}
