/*
 * Tints a view's background with the periwinkle colour resource, darkened in steps of 10 per
 * header position.
 */
using Android.Graphics;
using Android.Views;

namespace MyPay.AndroidApp.Helper
{
    public class ColorHelper
    {
        public static void DarkenHeaderColor(View view, int headerPosition)
        {
            Color colour = view.Resources.GetColor(Resource.Color.dc_periwinkle);
            // Position 3 takes 30 from red, green and blue alike, while alpha is kept as it is.
            int dark = headerPosition * 10;
            Color newColour = new Color((colour.R - dark), (colour.G - dark), (colour.B - dark), colour.A);
            view.SetBackgroundColor(newColour);
        }
    }
}
