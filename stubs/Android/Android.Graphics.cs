// Stand-in for the Android platform (Mono.Android): colours, bitmaps, canvas, paint, typefaces and
// drawables. Nothing is rendered: a bitmap keeps the encoded image it was decoded from and its size,
// and a canvas keeps a line for each arc, circle, line and string drawn on it.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color Transparent => new Color(0);

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color c) => c.ToArgb();

        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    /// <summary>
    /// An image of a size; decoded ones keep their encoded bytes, which Compress writes back
    /// whatever the format asked.
    /// </summary>
    public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly Config _config;

        internal Bitmap(int width, int height, Config config, byte[] data)
        {
            Width = width;
            Height = height;
            _config = config;
            Data = data;
        }

        public int Width { get; }

        public int Height { get; }

        public Config GetConfig() => _config;

        public bool IsRecycled { get; private set; }

        internal byte[] Data { get; set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config, null);

        /// <summary>
        /// Unlike Android, which encodes the pixels in the requested format and quality, this stub
        /// ignores quality and writes back whatever bytes the bitmap was decoded from, so a bitmap
        /// from CreateBitmap that has not taken an image through Canvas.DrawBitmap makes it return
        /// false and write nothing.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled)
            {
                throw new InvalidOperationException("Can't compress a recycled bitmap");
            }
            if (Data == null)
            {
                return false;
            }
            stream.Write(Data, 0, Data.Length);
            return true;
        }

        public void Recycle() => IsRecycled = true;

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");

            public static CompressFormat Png { get; } = new CompressFormat("PNG");
        }

        public sealed class Config : Java.Lang.Object
        {
            Config(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            public static Config Rgb565 { get; } = new Config("RGB_565");
        }
    }

    /// <summary>
    /// Reads the size of PNG, GIF and JPEG images; other data cannot be decoded and gives null.
    /// The size is scaled by InSampleSize (a power of two) and by the densities when InScaled.
    /// </summary>
    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(new ArraySegment<byte>(data, offset, length).ToArray(), null);

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;

        /// <summary>
        /// The outPadding rectangle is ignored here, while Android fills it with the nine-patch
        /// padding.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return Decode(buffer.ToArray(), opts);
            }
        }

        static Bitmap Decode(byte[] data, Options opts)
        {
            if (!TryReadSize(data, out var width, out var height))
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                }
                return null;
            }
            if (opts != null)
            {
                var sample = 1;
                while (sample * 2 <= opts.InSampleSize)
                {
                    sample *= 2;
                }
                width /= sample;
                height /= sample;
                if (opts.InScaled && opts.InDensity > 0 && opts.InTargetDensity > 0 && opts.InDensity != opts.InTargetDensity)
                {
                    var scale = opts.InTargetDensity / (float)opts.InDensity;
                    width = (int)(width * scale + 0.5f);
                    height = (int)(height * scale + 0.5f);
                }
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            return new Bitmap(width, height, Bitmap.Config.Argb8888, data);
        }

        static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                width = data[6] | (data[7] << 8);
                height = data[8] | (data[9] << 8);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0 to CF, but not C4, C8, CC).
            var i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                var marker = data[i + 1];
                var length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        public class Options : Java.Lang.Object
        {
            public Options()
            {
            }

            public int InDensity { get; set; }

            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public bool InScaled { get; set; } = true;

            public int InTargetDensity { get; set; }

            public int OutHeight { get; set; }

            public int OutWidth { get; set; }
        }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    public class Matrix : Java.Lang.Object
    {
        public Matrix()
        {
        }

        internal float ScaleX { get; private set; } = 1f;

        internal float ScaleY { get; private set; } = 1f;

        /// <summary>
        /// The pivot arguments px and py are ignored and only the two scale factors are kept,
        /// whereas Android scales about the pivot point.
        /// </summary>
        public virtual void SetScale(float sx, float sy, float px, float py)
        {
            ScaleX = sx;
            ScaleY = sy;
        }
    }

    /// <summary>
    /// Draws nothing; it keeps a line for each arc, circle, line and string drawn on it, numbers
    /// rounded, and a bitmap drawn onto an empty one hands it its image.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public virtual Matrix Matrix { get; set; }

        internal List<string> Drawn { get; } = new List<string>();

        public virtual void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
            Drawn.Add(FormattableString.Invariant($"arc {startAngle:0}..{startAngle + sweepAngle:0}°") + (useCenter ? " to centre" : string.Empty));
        }

        public virtual void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            Drawn.Add(FormattableString.Invariant($"circle {cx:0},{cy:0} r{radius:0}"));
        }

        public virtual void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            Drawn.Add(FormattableString.Invariant($"line {startX:0},{startY:0}..{stopX:0},{stopY:0}"));
        }

        /// <summary>
        /// No pixels are drawn, unlike Android; the position and paint are ignored, and a target
        /// bitmap that holds no image takes the drawn bitmap's encoded bytes, while one that
        /// already holds an image keeps it.
        /// </summary>
        public virtual void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            _bitmap.Data ??= bitmap.Data;
        }

        /// <summary>
        /// The body is empty and nothing is added to Drawn, while Android draws the rounded
        /// rectangle.
        /// </summary>
        public virtual void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        /// <summary>
        /// This overload records nothing in Drawn, unlike the string overload below and unlike
        /// Android, which draws the characters from start to end.
        /// </summary>
        public virtual void DrawText(Java.Lang.ICharSequence text, int start, int end, float x, float y, Paint paint)
        {
        }

        public virtual void DrawText(string text, float x, float y, Paint paint)
        {
            Drawn.Add("text \"" + text + "\"");
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public virtual Color Color { get; set; } = Color.Black;

        public virtual ColorFilter ColorFilter { get; private set; }

        public virtual PaintFlags Flags { get; set; }

        public virtual float StrokeWidth { get; set; }

        public virtual Align TextAlign { get; set; }

        public virtual float TextSize { get; set; } = 12f;

        public virtual Typeface Typeface { get; private set; }

        internal Style PaintStyle { get; private set; } = Style.Fill;

        /// <summary>
        /// No fonts are measured here: every character is taken as half the text size wide.
        /// </summary>
        public virtual float MeasureText(Java.Lang.ICharSequence text, int start, int end) => (end - start) * TextSize / 2f;

        public virtual ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;

        public virtual Style GetStyle() => PaintStyle;

        public virtual void SetStyle(Style style) => PaintStyle = style;

        public virtual Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        public sealed class Align : Java.Lang.Object
        {
            Align(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Align Center { get; } = new Align("CENTER");
        }

        public class FontMetricsInt : Java.Lang.Object
        {
            public int Ascent { get; set; }

            public int Bottom { get; set; }

            public int Descent { get; set; }

            public int Top { get; set; }
        }

        public sealed class Style : Java.Lang.Object
        {
            Style(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Style Fill { get; } = new Style("FILL");

            public static Style Stroke { get; } = new Style("STROKE");
        }
    }

    public class ColorMatrix : Java.Lang.Object
    {
        public ColorMatrix()
        {
        }

        internal float Saturation { get; private set; } = 1f;

        /// <summary>
        /// Only the value is stored; Android instead rewrites the matrix entries for that
        /// saturation.
        /// </summary>
        public virtual void SetSaturation(float sat) => Saturation = sat;
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix)
        {
            Matrix = matrix;
        }

        internal ColorMatrix Matrix { get; }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    /// <summary>
    /// A font by its asset path; the asset must exist, as on Android.
    /// </summary>
    public class Typeface : Java.Lang.Object
    {
        Typeface(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                mgr.Open(path).Dispose();
            }
            catch (IOException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface(path);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual Drawable Mutate() => this;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public virtual Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        internal int Color { get; private set; }

        public virtual void SetColor(int argb) => Color = argb;
    }

    public class ShapeDrawable : Drawable
    {
        public virtual Paint Paint { get; } = new Paint();
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources are ignored, whereas Android uses them to set the drawable's target
        /// density.
        /// </summary>
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
