/*
 * Holds the resource names of the background pictures as string constants: ten picture kinds, each
 * in the same four aspect ratios 0.56, 0.67, 1.50 and 1.78. Each value must equal a drawable's
 * name exactly, and because the names are plain strings, the compiler does not check them against
 * the drawables.
 */
namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Names of the background pictures as ThemeController.GetBackgroundPictureResource gives
    /// them: "bg_", the picture kind in lower case, "_" and the aspect ratio with "_" for the
    /// point. The drawables carry the same names.
    /// </summary>
    public static class BackgroundPictures
    {
        /// <summary>
        /// Example: the kind CherryBlossom in lower case gives cherryblossom, and the ratio 0.56
        /// gives 0_56, so the name is bg_cherryblossom_0_56. The two words of the kind are joined,
        /// not split by an underscore.
        /// </summary>
        public const string BgCherryBlossom056 = "bg_cherryblossom_0_56";
        public const string BgCherryBlossom067 = "bg_cherryblossom_0_67";
        public const string BgCherryBlossom150 = "bg_cherryblossom_1_50";
        public const string BgCherryBlossom178 = "bg_cherryblossom_1_78";

        public const string BgFrog056 = "bg_frog_0_56";
        public const string BgFrog067 = "bg_frog_0_67";
        public const string BgFrog150 = "bg_frog_1_50";
        public const string BgFrog178 = "bg_frog_1_78";

        /// <summary>
        /// The constant's name drops the point of the ratio: Autumn150 stands for the ratio 1.50,
        /// with the value bg_autumn_1_50.
        /// </summary>
        public const string BgAutumn056 = "bg_autumn_0_56";
        public const string BgAutumn067 = "bg_autumn_0_67";
        public const string BgAutumn150 = "bg_autumn_1_50";
        public const string BgAutumn178 = "bg_autumn_1_78";

        public const string BgBridge056 = "bg_bridge_0_56";
        public const string BgBridge067 = "bg_bridge_0_67";
        public const string BgBridge150 = "bg_bridge_1_50";
        public const string BgBridge178 = "bg_bridge_1_78";

        public const string BgClock056 = "bg_clock_0_56";
        public const string BgClock067 = "bg_clock_0_67";
        public const string BgClock150 = "bg_clock_1_50";
        public const string BgClock178 = "bg_clock_1_78";

        public const string BgDandelions056 = "bg_dandelions_0_56";
        public const string BgDandelions067 = "bg_dandelions_0_67";
        public const string BgDandelions150 = "bg_dandelions_1_50";
        public const string BgDandelions178 = "bg_dandelions_1_78";

        /// <summary>
        /// Two digits after the point are kept, so the ratio 1.5 becomes 1_50, never 1_5.
        /// </summary>
        public const string BgGlitter056 = "bg_glitter_0_56";
        public const string BgGlitter067 = "bg_glitter_0_67";
        public const string BgGlitter150 = "bg_glitter_1_50";
        public const string BgGlitter178 = "bg_glitter_1_78";

        public const string BgImpala056 = "bg_impala_0_56";
        public const string BgImpala067 = "bg_impala_0_67";
        public const string BgImpala150 = "bg_impala_1_50";
        public const string BgImpala178 = "bg_impala_1_78";

        public const string BgSurfer056 = "bg_surfer_0_56";
        public const string BgSurfer067 = "bg_surfer_0_67";
        public const string BgSurfer150 = "bg_surfer_1_50";
        public const string BgSurfer178 = "bg_surfer_1_78";

        /// <summary>
        /// A new kind needs one constant for each of the four ratios, built in the same pattern as
        /// the groups above.
        /// </summary>
        public const string BgWater056 = "bg_water_0_56";
        public const string BgWater067 = "bg_water_0_67";
        public const string BgWater150 = "bg_water_1_50";
        public const string BgWater178 = "bg_water_1_78";
    }
}
