/*
 * Draws a span's text inside a rounded plum outline while taking up exactly the text's width; Draw
 * borrows the paint it is handed, switches it to a 3-pixel stroke for the border, then restores
 * it.
 */
namespace MyPay.AndroidApp
{
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Text.Style;
    using AndroidX.Core.Content;
    using Java.Interop;
    using Java.Lang;

    public class MyPayDynamicDrawableSpan : ReplacementSpan
    {
        private readonly Context _context;

        public MyPayDynamicDrawableSpan(Context context)
        {
            _context = context;
        }

        public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            // The box runs from x across the measured text width and over the full line height,
            // top to bottom.
            var fullBackgroundBounds = new RectF(x, top, (x + paint.MeasureText(text, start, end)), bottom);
            var textStyle = paint.GetStyle();
            var textColor = paint.Color;
            paint.SetStyle(Paint.Style.Stroke);

            paint.Color = new Color(ContextCompat.GetColor(_context, Resource.Color.dc_plum));
            paint.StrokeWidth = 3f;

            var borderBounds = new RectF();
            // A stroke is centred on its path, so each edge moves in by half the width (1.5 for 3)
            // to keep the whole border inside the box.
            borderBounds.Left = fullBackgroundBounds.Left + (paint.StrokeWidth / 2f);
            borderBounds.Top = fullBackgroundBounds.Top + (paint.StrokeWidth / 2f);
            borderBounds.Right = fullBackgroundBounds.Right - (paint.StrokeWidth / 2f);
            borderBounds.Bottom = fullBackgroundBounds.Bottom - (paint.StrokeWidth / 2f);
            canvas.DrawRoundRect(borderBounds, 20, 20, paint);

            // Clears the stroke width and puts back the text's own style and colour before drawing
            // the text, as the paint is shared with the text drawn after it.
            paint.StrokeWidth = 0f;
            paint.SetStyle(textStyle);
            paint.Color = textColor;
            canvas.DrawText(text, start, end, x, y, paint);
        }

        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            // The width is the text width rounded to an int; fm is left untouched, so the span
            // does not change the line height.
            return Math.Round(paint.MeasureText(text, start, end));
        }
    }
}
