/*
 * Stores a 4 by 4 grid of favorite emoji in the application settings, one setting per cell under
 * FavoriteEmoji_ followed by the cell's index. Grid coordinates are flattened row by row into
 * indexes 0 to 15. A read falls back to a fixed default emoji for that index when no value is
 * stored.
 */
using System;
using XCalendarApp.Common.Settings;
using NeoSmart.Unicode;

namespace XCalendarApp.Model.Settings
{
    public class FavoriteEmojiSettings
    {
        public  const int MaxRows = 4;
        public  const int MaxColumns = 4;
        /// <summary>
        /// Must equal MaxRows times MaxColumns, because getDefault covers exactly indexes 0 to 15.
        /// </summary>
        public const int Total = 16;

        public static FavoriteEmojiSettings Instance { get; private set; } = new FavoriteEmojiSettings();

        private readonly ApplicationSettings _settings;

        /// <summary>
        /// Row-major: x is the column and y is the row, so (1, 2) maps to 2 × 4 + 1 = 9.
        /// </summary>
        public static int GetIndex(int x, int y)
        {
            return y * MaxColumns + x;
        }

        public string[] FavoriteEmojis { get; private set; } = new string[Total];

        public FavoriteEmojiSettings()
        {
            _settings = ApplicationSettings.Instance;
        }

        public string GetEmoji(int x, int y)
        {
            return GetEmoji(GetIndex(x, y));
        }

        public string GetEmoji(int i)
        {
            // An index outside 0–15 makes getDefault throw ArgumentException even when a value is
            // stored, because the default is computed before the settings lookup.
            return _settings.GetSetting($"FavoriteEmoji_{i}", getDefault(i));
        }

        public void SetEmoji(int x, int y, string value)
        {
            SetEmoji(GetIndex(x, y), value);
        }

        public void SetEmoji(int i, string value)
        {
            // No range check is made, so any index can be written under its own key.
            _settings.SetSetting($"FavoriteEmoji_{i}", value);
        }

        private string getDefault(int i)
        {
            // Index order follows the grid row by row, so cases 0 to 3 are the top row.
            switch (i)
            {
                case 0: return NeoSmart.Unicode.Emoji.OfficeBuilding.Sequence.AsString;
                case 1: return NeoSmart.Unicode.Emoji.ForkAndKnife.Sequence.AsString;
                case 2: return NeoSmart.Unicode.Emoji.HotBeverage.Sequence.AsString;
                case 3: return NeoSmart.Unicode.Emoji.Automobile.Sequence.AsString;
                case 4: return NeoSmart.Unicode.Emoji.Baby.Sequence.AsString;
                case 5: return NeoSmart.Unicode.Emoji.Dog.Sequence.AsString;
                case 6: return NeoSmart.Unicode.Emoji.MovieCamera.Sequence.AsString;
                case 7: return NeoSmart.Unicode.Emoji.MusicalNote.Sequence.AsString;
                case 8: return NeoSmart.Unicode.Emoji.SoccerBall.Sequence.AsString;
                case 9: return NeoSmart.Unicode.Emoji.Basketball.Sequence.AsString;
                case 10: return NeoSmart.Unicode.Emoji.AmericanFootball.Sequence.AsString;
                case 11: return NeoSmart.Unicode.Emoji.Pill.Sequence.AsString;
                case 12: return NeoSmart.Unicode.Emoji.GlobeShowingAmericas.Sequence.AsString;
                case 13: return NeoSmart.Unicode.Emoji.PalmTree.Sequence.AsString;
                case 14: return NeoSmart.Unicode.Emoji.Airplane.Sequence.AsString;
                case 15: return NeoSmart.Unicode.Emoji.PartyPopper.Sequence.AsString;
                default: throw new ArgumentException($"Unknown Favorite emoji {i}");
            }
        }
    }
}
