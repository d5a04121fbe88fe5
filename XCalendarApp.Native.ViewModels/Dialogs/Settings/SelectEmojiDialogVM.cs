/*
 * Builds the emoji picker dialog from the NeoSmart.Unicode basic emoji set, keeping only emojis
 * that the platform's IXEmojiSupport service reports as supported. The constructor fills two views
 * of the same data: a flat Emojis array and a Groups array of per-category lists. Each group gets
 * a key derived from the library's group name, and that key serves both as the localization key
 * for its label and as the selector for its icon. Every selection path ends in the string overload
 * of OnSelectCommand, which calls the caller's callback and then closes the dialog.
 */
using NeoSmart.Unicode;
using System;
using System.Linq;
using System.Collections.Generic;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Emojis;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class SelectEmojiDialogVM : DialogVMBase
    {
        /// <summary>
        /// These values must equal what ToGroupKey produces from the library's group names, or
        /// GroupKeytoEmoji falls back to "?".
        /// </summary>
        public const string GroupSmileysAndPeople = "SmileysAndPeople";
        public const string GroupAnimalsAndNature = "AnimalsAndNature";
        public const string GroupFoodAndDrink = "FoodAndDrink";
        public const string GroupTravelAndPlaces = "TravelAndPlaces";
        public const string GroupActivities = "Activities";
        public const string GroupObjects = "Objects";
        public const string GroupSymbols = "Symbols";
        public const string GroupFlags = "Flags";

        private readonly Action<string> _onSelect;

        public string[] Emojis { get; private set; }

        public EmojiGroupVM[] Groups { get; private set; }

        public SelectEmojiDialogVM(Action<string> onSelect)
        {
            // Called twice, once for the flat list and once for the groups; each call returns
            // Emoji.Basic.
            SortedSet<SingleEmoji> EmojiSet()
            {
                return Emoji.Basic;
            };

            var emojiSupport = XDependencyService.Get<IXEmojiSupport>();
            Title = Localizer.GetString("SelectEmoji");

            // The support check runs after the sequence is turned into a string, so the flat list
            // keeps the set's own order.
            Emojis = EmojiSet()
                .Select(e => e.Sequence.AsString)
                .Where(e => emojiSupport.IsEmojiSupported(e))
                .ToArray();

            // Groups are ordered by first appearance in the set. Within a group, emojis are sorted
            // by SortOrder before filtering. A group whose emojis are all unsupported still
            // appears, with an empty array.
            Groups = EmojiSet()
                .GroupBy(e => e.Group)
                .Select(i => 
                new EmojiGroupVM
                {
                    Key = ToGroupKey(i.Key),
                    Name = Localizer.GetString(ToGroupKey(i.Key)),
                    Emojis = i.OrderBy(e => e.SortOrder).Select(e => e.Sequence.AsString).Where(e => emojiSupport.IsEmojiSupported(e)).ToArray(),
                })
                .ToArray()
            ;

            _onSelect = onSelect;
        }

        /// <summary>
        /// Both indices refer to the filtered per-group arrays, and an index out of range throws.
        /// </summary>
        public void OnSelectCommand(int groupIndex, int i)
        {
            var e = Groups[groupIndex].Emojis[i];
            OnSelectCommand(e);
        }

        /// <summary>
        /// A null or empty string is ignored and the dialog stays open. Otherwise the callback runs
        /// before the dialog closes.
        /// </summary>
        public void OnSelectCommand(string emoji)
        {
            if (!string.IsNullOrEmpty(emoji))
            {
                _onSelect?.Invoke(emoji);
                CloseDialog();
            }
        }

        public class EmojiGroupVM
        {
            public string Key { get; set; }
            public string Name { get; set; }
            public string GroupEmoji => GroupKeytoEmoji(Key);

            private static string GroupKeytoEmoji(string key)
            {
                switch (key)
                {
                    case GroupSmileysAndPeople:
                        return Emoji.GrinningFace.Sequence.AsString;
                    case GroupAnimalsAndNature:
                        return Emoji.BearFace.Sequence.AsString;
                    case GroupFoodAndDrink:
                        return Emoji.Hamburger.Sequence.AsString;
                    case GroupTravelAndPlaces:
                        return Emoji.Automobile.Sequence.AsString;
                    case GroupActivities:
                        return Emoji.SoccerBall.Sequence.AsString;
                    case GroupObjects:
                        return Emoji.LightBulb.Sequence.AsString;
                    case GroupSymbols:
                        return Emoji.InputSymbols.Sequence.AsString;
                    case GroupFlags:
                        return Emoji.CrossedFlags.Sequence.AsString;
                }

                // Any key that matches no constant gets this placeholder icon.
                return "?";
            }

            public string[] Emojis { get; set; }
        }

        [Obsolete]
        public void OnSelectCommand(int i)
        {
            var e = Emojis[i];
            OnSelectCommand(e);
        }

        /// <summary>
        /// Example: "Food &amp; Drink" becomes "Food And Drink" and then "FoodAndDrink", which
        /// equals GroupFoodAndDrink.
        /// </summary>
        internal static string ToGroupKey(string name)
        {
            return name.Replace("&", "And").Replace(" ", "");
        }
    }
}
