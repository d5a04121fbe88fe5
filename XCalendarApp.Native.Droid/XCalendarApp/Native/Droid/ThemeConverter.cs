/*
 * Maps theme background selections to Android drawable resource ids so native views can show the
 * chosen picture or its thumbnail. Two static tables, built once when the class is first used and
 * then only read, hold the mappings: 40 full-background entries keyed by picture name strings (ten
 * pictures, four variants each), and ten thumbnail entries keyed by picture type. Both public
 * lookups return 0 for anything not in their table.
 */
using System.Collections.Generic;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.Native.Droid
{
    public class ThemeConverter
    {
        /// <summary>
        /// Keyed by the string constants from BackgroundPictures with the default case-sensitive
        /// ordinal comparer. A collection initializer calls Add for each entry, so if two constants
        /// share the same string value, the type fails to initialize and every use of
        /// ThemeConverter throws. Adding a picture means adding all four of its variants here.
        /// </summary>
        private static Dictionary<string, int> backgroundResources = new Dictionary<string, int>()
        {
            { BackgroundPictures.BgCherryBlossom056, Resource.Drawable.bg_cherryblossom_0_56 },
            { BackgroundPictures.BgCherryBlossom067, Resource.Drawable.bg_cherryblossom_0_67 },
            { BackgroundPictures.BgCherryBlossom150, Resource.Drawable.bg_cherryblossom_1_50 },
            { BackgroundPictures.BgCherryBlossom178, Resource.Drawable.bg_cherryblossom_1_78 },
            { BackgroundPictures.BgFrog056, Resource.Drawable.bg_frog_0_56 },
            { BackgroundPictures.BgFrog067, Resource.Drawable.bg_frog_0_67 },
            { BackgroundPictures.BgFrog150, Resource.Drawable.bg_frog_1_50 },
            { BackgroundPictures.BgFrog178, Resource.Drawable.bg_frog_1_78 },

            { BackgroundPictures.BgAutumn056, Resource.Drawable.bg_autumn_0_56 },
            { BackgroundPictures.BgAutumn067, Resource.Drawable.bg_autumn_0_67 },
            { BackgroundPictures.BgAutumn150, Resource.Drawable.bg_autumn_1_50 },
            { BackgroundPictures.BgAutumn178, Resource.Drawable.bg_autumn_1_78 },
            { BackgroundPictures.BgBridge056, Resource.Drawable.bg_bridge_0_56 },
            { BackgroundPictures.BgBridge067, Resource.Drawable.bg_bridge_0_67 },
            { BackgroundPictures.BgBridge150, Resource.Drawable.bg_bridge_1_50 },
            { BackgroundPictures.BgBridge178, Resource.Drawable.bg_bridge_1_78 },
            { BackgroundPictures.BgClock056, Resource.Drawable.bg_clock_0_56 },
            { BackgroundPictures.BgClock067, Resource.Drawable.bg_clock_0_67 },
            { BackgroundPictures.BgClock150, Resource.Drawable.bg_clock_1_50 },
            { BackgroundPictures.BgClock178, Resource.Drawable.bg_clock_1_78 },
            { BackgroundPictures.BgDandelions056, Resource.Drawable.bg_dandelions_0_56 },
            { BackgroundPictures.BgDandelions067, Resource.Drawable.bg_dandelions_0_67 },
            { BackgroundPictures.BgDandelions150, Resource.Drawable.bg_dandelions_1_50 },
            { BackgroundPictures.BgDandelions178, Resource.Drawable.bg_dandelions_1_78 },
            { BackgroundPictures.BgGlitter056, Resource.Drawable.bg_glitter_0_56 },
            { BackgroundPictures.BgGlitter067, Resource.Drawable.bg_glitter_0_67 },
            { BackgroundPictures.BgGlitter150, Resource.Drawable.bg_glitter_1_50 },
            { BackgroundPictures.BgGlitter178, Resource.Drawable.bg_glitter_1_78 },
            { BackgroundPictures.BgImpala056, Resource.Drawable.bg_impala_0_56 },
            { BackgroundPictures.BgImpala067, Resource.Drawable.bg_impala_0_67 },
            { BackgroundPictures.BgImpala150, Resource.Drawable.bg_impala_1_50 },
            { BackgroundPictures.BgImpala178, Resource.Drawable.bg_impala_1_78 },
            { BackgroundPictures.BgSurfer056, Resource.Drawable.bg_surfer_0_56 },
            { BackgroundPictures.BgSurfer067, Resource.Drawable.bg_surfer_0_67 },
            { BackgroundPictures.BgSurfer150, Resource.Drawable.bg_surfer_1_50 },
            { BackgroundPictures.BgSurfer178, Resource.Drawable.bg_surfer_1_78 },
            { BackgroundPictures.BgWater056, Resource.Drawable.bg_water_0_56 },
            { BackgroundPictures.BgWater067, Resource.Drawable.bg_water_0_67 },
            { BackgroundPictures.BgWater150, Resource.Drawable.bg_water_1_50 },
            { BackgroundPictures.BgWater178, Resource.Drawable.bg_water_1_78 },
        };

        /// <summary>
        /// One thumbnail per picture type, shared by all four size variants of that picture;
        /// BackgroundPictureType.None has no entry.
        /// </summary>
        private static Dictionary<BackgroundPictureType, int> backgroundThumbResources = new Dictionary<BackgroundPictureType, int>()
        {
            { BackgroundPictureType.Autumn, Resource.Drawable.bg_autumn_thumb },
            { BackgroundPictureType.Bridge, Resource.Drawable.bg_bridge_thumb },
            { BackgroundPictureType.CherryBlossom, Resource.Drawable.bg_cherryblossom_thumb },
            { BackgroundPictureType.Clock, Resource.Drawable.bg_clock_thumb },
            { BackgroundPictureType.Dandelions, Resource.Drawable.bg_dandelions_thumb },
            { BackgroundPictureType.Frog, Resource.Drawable.bg_frog_thumb },
            { BackgroundPictureType.Glitter, Resource.Drawable.bg_glitter_thumb },
            { BackgroundPictureType.Impala, Resource.Drawable.bg_impala_thumb },
            { BackgroundPictureType.Surfer, Resource.Drawable.bg_surfer_thumb },
            { BackgroundPictureType.Water, Resource.Drawable.bg_water_thumb },
        };

        /// <summary>
        /// Looks up the drawable for an exact picture name, for example
        /// BackgroundPictures.BgFrog150 gives Resource.Drawable.bg_frog_1_50, while an unlisted or
        /// differently cased string gives 0.
        /// </summary>
        public static int ConvertBackgroundPictureToResId(string backgroundPicture)
        {
            // The null test must come first because Dictionary.ContainsKey throws
            // ArgumentNullException on a null key; with it, a theme that has no picture set just
            // yields 0.
            if (backgroundPicture != null && backgroundResources.ContainsKey(backgroundPicture))
            {
                return backgroundResources[backgroundPicture];
            }
            // 0 is never a valid Android resource id, so callers can treat it as no background.
            return 0;
        }

        public static int ConvertBackgroundPictureToThumbResId(BackgroundPictureType backgroundPicture)
        {
            // Testing None first skips the lookup for the no-picture case; since None has no table
            // entry, it would yield 0 either way, as would any value cast from an integer outside
            // the listed entries.
            if (backgroundPicture != BackgroundPictureType.None && backgroundThumbResources.ContainsKey(backgroundPicture))
            {
                return backgroundThumbResources[backgroundPicture];
            }
            return 0;
        }
    }
}
