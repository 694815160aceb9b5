/*
 * Shows the opening terms-of-use screen with two styled texts and opens TermOfUseContentActivity
 * when the accept view is tapped.
 */
using Android.App;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using MyPay.AndroidApp.Helper;
using Android.Views;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Runtime;

namespace MyPay.AndroidApp
{
    [Activity(Label = "TermOfUseStartActivity", Exported = false, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true, Theme = "@style/MyPayTheme.Splash")]
    public class TermOfUseStartActivity : AppCompatActivity, View.IOnClickListener
    {

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.tv_accept)
            {
                // NoHistory on this activity drops it from the back stack once the user leaves it,
                // so no Finish call is needed.
                StartActivity(typeof(TermOfUseContentActivity));
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.term_of_use_start_activity);

            FindViewById<TextView>(Resource.Id.tv_accept).SetOnClickListener(this);

            SetupText();
        }

        private void SetupText()
        {
            var robotoLight = FontHelper.RobotoLight(Assets);
            var robotoMedium = FontHelper.RobotoMedium(Assets);
            var robotoRegular = FontHelper.RobotoRegular(Assets);
            var myPayColorAccent = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorAccent));

            // ATO Act
            var atoActText = new SpannableStringBuilder(Resources.GetString(Resource.String.ato_act));
            // Offsets are fixed character positions in the ato_act string: characters 0 to 3 get
            // the medium font and 5 to the end the light font, while character 4 keeps the view's
            // own font.
            atoActText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoMedium), 0, 4, SpanTypes.ExclusiveInclusive);
            atoActText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoLight), 5, atoActText.Length(), SpanTypes.ExclusiveInclusive);
            FindViewById<TextView>(Resource.Id.ato_act).TextFormatted = atoActText;

            // 2017 Plain English
            var desc2017PlainEnglishText = new SpannableStringBuilder(Resources.GetString(Resource.String.desc_2017_plain_english));
            // The desc_2017_plain_english string must be at least 57 characters long, or SetSpan
            // throws. Ranges 19 to 24 and 52 to 57 get the medium font plus the accent color,
            // characters 17 and 18 keep the default style, and the rest use the regular font.
            desc2017PlainEnglishText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoRegular), 0, 17, SpanTypes.ExclusiveInclusive);
            desc2017PlainEnglishText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoMedium), 19, 24, SpanTypes.ExclusiveInclusive);
            desc2017PlainEnglishText.SetSpan(new ForegroundColorSpan(myPayColorAccent), 19, 24, SpanTypes.ExclusiveInclusive);
            desc2017PlainEnglishText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoRegular), 24, 52, SpanTypes.ExclusiveInclusive);
            desc2017PlainEnglishText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoMedium), 52, 57, SpanTypes.ExclusiveInclusive);
            desc2017PlainEnglishText.SetSpan(new ForegroundColorSpan(myPayColorAccent), 52, 57, SpanTypes.ExclusiveInclusive);
            // ExclusiveInclusive lets this last span also cover any text appended at the end.
            desc2017PlainEnglishText.SetSpan(new CustomTypefaceSpan(string.Empty, robotoRegular), 57, desc2017PlainEnglishText.Length(), SpanTypes.ExclusiveInclusive);
            FindViewById<TextView>(Resource.Id.desc_2017_plain_english).TextFormatted = desc2017PlainEnglishText;

        }

    }
}
