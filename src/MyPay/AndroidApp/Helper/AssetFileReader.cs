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
			using (var stream = context.Assets.Open("App.config"))
			{
				ConfigurationManager.ReadSettingsFromXml(XDocument.Load(stream));
			}
		}

		/// <summary>
		/// MyriadRegular loads MyriadProRegular.ttf; every other case loads MyriadProBold.ttf. A new
		/// typeface is built on each call, with no caching.
		/// </summary>
		public static Typeface GetCustomTypeface(Context context, AssetTypeface fontType)
		{
			switch (fontType)
			{
				case AssetTypeface.MyriadRegular:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProRegular.ttf");

				case AssetTypeface.MyriadBold:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProBold.ttf");

				default:
					return Typeface.CreateFromAsset(context.Assets, "fonts/MyriadProBold.ttf");
			}
		}
	}
}
