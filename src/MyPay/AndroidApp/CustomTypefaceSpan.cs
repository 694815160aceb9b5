/*
 * Replaces the paint's typeface with the given one both when text is measured and when it is
 * drawn, so widths and glyphs agree; the family string only reaches the base TypefaceSpan.
 */
namespace MyPay.AndroidApp
{
	using Android.Graphics;
	using Android.Text.Style;
    using Android.Text;
    using Android.Content.Res;

    public class CustomTypefaceSpan : TypefaceSpan
	{
		private readonly Typeface newType;

		public CustomTypefaceSpan(string family, Typeface type) : base(family)
		{
			this.newType = type;
		}

		public override void UpdateDrawState(TextPaint ds)
		{
			ApplyCustomTypeFace(ds, newType);
		}

		public override void UpdateMeasureState(TextPaint paint)
		{
			ApplyCustomTypeFace(paint, newType);
		}

		private static void ApplyCustomTypeFace(Paint paint, Typeface tf)
		{
			paint.SetTypeface(tf);
		}
    }
}
