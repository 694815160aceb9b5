// Stand-in for the Android platform (Mono.Android): spanned text, HTML to text, text change
// arguments, input types, spans and movement methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        NumberVariationPassword = 16,
        TextVariationPassword = 128,
        TextFlagMultiLine = 131072
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IEditable : ICharSequence, ISpannable
    {
    }

    /// <summary>
    /// Text with the spans set on it, each with its range and flags.
    /// </summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string _text;
        readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> _spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string source)
        {
            _text = source;
        }

        internal IReadOnlyList<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans => _spans;

        public int Length() => _text.Length;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // This stub throws .NET's IndexOutOfRangeException, with the one ends-beyond-length
            // message for every bad range. Android throws IndexOutOfBoundsException and words the
            // message by the fault, such as a start before 0 or an end before the start.
            if (start < 0 || end > _text.Length || start > end)
            {
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            }
            _spans.Add((what, start, end, flags));
        }

        public override string ToString() => _text;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SpannableStringBuilder : Java.Lang.Object, ISpannable, IEditable
    {
        readonly SpannableString _content;

        public SpannableStringBuilder(string text)
        {
            _content = new SpannableString(text);
        }

        public int Length() => _content.Length();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => _content.SetSpan(what, start, end, flags);

        public override string ToString() => _content.ToString();

        public IEnumerator<char> GetEnumerator() => _content.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Turns HTML into its text: line and paragraph breaks become new lines, other tags go and
    /// entities are decoded.
    /// </summary>
    public static class Html
    {
        /// <summary>
        /// Android turns tags such as b, i and a into style and link spans. This stub drops every
        /// tag and gives plain text with no spans.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|h[1-6])(\s[^>]*)?>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = Regex.Replace(text, @" *\n *", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n").Trim('\n');
            return new SpannableString(WebUtility.HtmlDecode(text));
        }
    }

    public static class TextUtils
    {
        public static bool IsDigitsOnly(string str) => str.All(char.IsDigit);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class TextPaint : Paint
    {
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod _instance = new LinkMovementMethod();

        public static IMovementMethod Instance => _instance;
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint ds) => ds.Color = new Color(ForegroundColor);
    }

    public class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(string family)
        {
            Family = family;
        }

        public string Family { get; }

        /// <summary>
        /// Empty in this stub; Android's TypefaceSpan applies the family's typeface to the paint,
        /// both here and in UpdateMeasureState.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
        }
    }

    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        protected ReplacementSpan()
        {
        }

        public abstract void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint);

        public abstract int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm);

        public override void UpdateDrawState(TextPaint ds)
        {
        }

        public override void UpdateMeasureState(TextPaint p)
        {
        }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        All = 15
    }
}
