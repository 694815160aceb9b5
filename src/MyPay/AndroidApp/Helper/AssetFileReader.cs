using Android.Content;
using Android.Graphics;
using MyPay.Core.API;
using System.Xml.Linq;

namespace MyPay.AndroidApp.Helper
{
	public class AssetFileReader
	{
		public static void ReadAppConfig(Context context)
		{
			// Throws if the App.config asset is missing or is not valid XML.
			ConfigurationManager.ReadSettingsFromXml(XDocument.Load(context.Assets.Open("App.config")));
		}

		/// <summary>
		/// Every case loads MyriadProBold.ttf, so MyriadRegular currently looks bold. A new
		/// typeface is built on each call, with no caching.
		/// </summary>
		public static Typeface GetCustomTypeface(Context context, AssetTypeface fontType)
		{
			switch (fontType)
			{
				case AssetTypeface.MyriadRegular:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProBold.ttf");

				case AssetTypeface.MyriadBold:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProBold.ttf");

				default:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProBold.ttf");
			}
		}
	}
}
