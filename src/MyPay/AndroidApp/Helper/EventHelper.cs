using Android.Runtime;
using Android.Views;

namespace MyPay.AndroidApp.Helper
{
	public static class EventHelper
	{
		/// <summary>
		/// Sets up touch listener for google material to hide keyboard together with activity parent touch event
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="listener">Listener.</param>
		public static void SetupTouchListener(View view, View.IOnTouchListener listener)
		{
			// Set up touch listener for non-text box views to hide keyboard.
			if (!(view is Android.Widget.EditText))
			{
				// Replaces any touch listener already set on this view.
				view.SetOnTouchListener(listener);
			}

			//If a layout container, iterate over children and seed recursion.
			var viewGroup = view as ViewGroup;
			if (viewGroup != null)
			{
				for (var i = 0; i < viewGroup.ChildCount; i++)
				{
					var innerView = viewGroup.GetChildAt(i);

					SetupTouchListener(innerView, listener);
				}
			}
		}
	}
}
