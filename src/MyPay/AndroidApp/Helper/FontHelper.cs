/*
 * Loads bundled font files by name from the app's assets through one private helper; each call
 * builds a new Typeface with nothing cached, so repeated calls read the asset again.
 */
using Android.Content.Res;
using Android.Graphics;

namespace MyPay.AndroidApp.Helper
{
    public class FontHelper
    {
        public static Typeface MontserratRegular(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Montserrat-Regular.ttf");
        }

        public static Typeface MontserratLight(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Montserrat-Light.ttf");
        }

        public static Typeface MontserratBold(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Montserrat-Bold.ttf");
        }

        public static Typeface MontserratSemiBold(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Montserrat-SemiBold.ttf");
        }

        public static Typeface RobotoRegular(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Roboto-Regular.ttf");
        }

        public static Typeface RobotoMedium(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Roboto-Medium.ttf");
        }

        public static Typeface RobotoLight(AssetManager assets)
        {
            return GetTypeface(assets, "fonts/Roboto-Regular.ttf");
        }

        public static Typeface HaloHandletter(AssetManager assets)
        {
            // The only font here stored as OpenType (.otf); the others are TrueType files.
            return GetTypeface(assets, "fonts/HaloHandletter.otf");
        }

        /// <summary>
        /// Every public method passes a path relative to the assets root, such as
        /// fonts/Montserrat-Bold.ttf, to Typeface.CreateFromAsset.
        /// </summary>
        private static Typeface GetTypeface(AssetManager assets, string path)
        {
            return Typeface.CreateFromAsset(assets, path);
        }
    }
}
