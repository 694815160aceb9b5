using Android.Content;
using Android.Widget;

namespace MyPay.AndroidApp.Controls
{
    /// <summary>
    /// Spinner adapter over the given items, each shown in the given item layout.
    /// </summary>
    public class MyPaySpinnerAdapter : ArrayAdapter
    {
        public MyPaySpinnerAdapter(Context context, int textViewResourceId, Java.Lang.Object[] items)
            : base(context, textViewResourceId, items)
        {
        }
    }
}
