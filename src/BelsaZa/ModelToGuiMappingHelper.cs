/*
 * Static helpers that fill challenge text views and apply typefaces loaded from bundled font
 * assets; every call loads the typeface from the AssetManager again.
 */
using Android.Graphics;
using RenriTec.Model;
using Android.Widget;
using Android.Content.Res;

namespace BelsaZa
{
    public class ModelToGuiMappingHelper
    {
        public static void MapChallengeValuesToGUI(Challenge challenge, TextView challengeTitleView, TextView challengeInfoView, AssetManager fontAssets)
        {
            challengeTitleView.Text = challenge.title;
            // The info line is the formatted start time, followed by a comma and the location name
            // only when a location exists.
            challengeInfoView.Text = challenge.StartTimeAsFormatedString;
            if (challenge.location != null) {
                challengeInfoView.Text += ", " + challenge.location.name;
            }

            // The title gets the bold face and the info line the light face.
            SetSpecialFonts(fontAssets, challengeTitleView, challengeInfoView);
        }

        public static void SetSpecialFonts(AssetManager fontAssets, TextView textViewBoldFont = null, TextView textViewLightFont = null)
        {
            // Either view may be null; that view is then left unchanged.
            if (textViewBoldFont != null) {
                Typeface boldFace = Typeface.CreateFromAsset(fontAssets, "fonts/arialbd.ttf");
                textViewBoldFont.Typeface = boldFace;
            }

            if (textViewLightFont != null) {
                var lightFace = Typeface.CreateFromAsset(fontAssets, "fonts/Arial.ttf");
                textViewLightFont.Typeface = lightFace;
            }
        }

        public static void SetFontBold(AssetManager fontAssets, TextView textViewLightFont)
        {
            Typeface boldFace = Typeface.CreateFromAsset(fontAssets, "fonts/arialbd.ttf");
            textViewLightFont.Typeface = boldFace;
        }

        public static void SetFontLight(AssetManager fontAssets, TextView textViewLightFont)
        {
            var lightFace = Typeface.CreateFromAsset(fontAssets, "fonts/Arial.ttf");
            textViewLightFont.Typeface = lightFace;
        }

        public static void SetHeaderFont(AssetManager fontAssets, TextView textView)
        {
            var lightFace = Typeface.CreateFromAsset(fontAssets, "fonts/Georgia.ttf");
            textView.Typeface = lightFace;
        }
    }
}
