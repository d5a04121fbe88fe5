/*
 * View model for an emoji picker. It builds its choices from the library's Basic emoji set and
 * keeps only those the platform reports as supported. The choices come both as one flat array and
 * as groups with localized names. Every selection path resolves to a string, passes it to the
 * caller's callback and closes the dialog. gf turns a library group name into the key used both
 * for localization lookup and for choosing a group's icon.
 */
using BraneLin.Apps.Common.Emojis;
using BraneLin.Apps.Common.DependencyServices;
using System;
using System.Collections.Generic;
using System.Linq;
using NeoSmart.Unicode;
using PrideTia.Apps.ViewModels.Dialogs;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
	public class SelectEmojiDialogVM : DialogVMBase
	{
		public const string GroupSmileysAndPeople = "SmileysAndPeople";
		public const string GroupAnimalsAndNature = "AnimalsAndNature";
		public const string GroupFoodAndDrink = "FoodAndDrink";
		public const string GroupTravelAndPlaces = "TravelAndPlaces";
		public const string GroupActivities = "Activities";
		public const string GroupObjects = "Objects";
		public const string GroupSymbols = "Symbols";
		public const string GroupFlags = "Flags";

		public string[] Emojis { get; private set; }
		public EmojiGroupVM[] Groups { get; private set; }

		readonly Action<string> _onSelect;

		public SelectEmojiDialogVM(Action<string> onSelect)
		{
			var emojiSupport = XDependencyService.Get<IEmojiSupport>();

			Title = Localizer.GetString("SelectEmoji");

			SortedSet<SingleEmoji> EmojiSet()
			{
				return Emoji.Basic;
			}

			// The flat array keeps the set's own order and filters out unsupported emojis, so its
			// indices do not match positions in Emoji.Basic.
			Emojis = EmojiSet().Select(e => e.Sequence.AsString).Where(e => emojiSupport.IsEmojiSupported(e)).ToArray();
			// Groups follow GroupBy's first-seen order. Inside a group, emojis are ordered by
			// SortOrder before filtering.
			Groups = EmojiSet().GroupBy(e => e.Group).Select(i => new EmojiGroupVM
			{
				Key = gf(i.Key),
				Name = Localizer.GetString(gf(i.Key)),
				Emojis = i.OrderBy(e => e.SortOrder).Select(e => e.Sequence.AsString).Where(e => emojiSupport.IsEmojiSupported(e)).ToArray(),
			}).ToArray();
			_onSelect = onSelect;
		}

		public void OnSelectCommand(int groupIndex, int i)
		{
			// Both indices refer to the filtered arrays. An out-of-range index throws.
			var emoji = Groups[groupIndex].Emojis[i];
			OnSelectCommand(emoji);
		}

		public void OnSelectCommand(string emoji)
		{
			// A null or empty string is ignored, and the dialog stays open.
			if (!string.IsNullOrEmpty(emoji))
			{
				_onSelect?.Invoke(emoji);
				CloseDialog();
			}
		}

		[Obsolete]
		public void OnSelectCommand(int i)
		{
			var emoji = Emojis[i];
			OnSelectCommand(emoji);
		}

		//Needed when localizing lang resource strings
		internal static string gf(string name)
		{
			// For example, "Smileys & People" becomes "SmileysAndPeople", which matches the
			// GroupSmileysAndPeople constant.
			return name.Replace("&", "And").Replace(" ", "");
		}

		public class EmojiGroupVM
		{
			public string Key { get; set; }
			public string Name { get; set; }

			public string GroupEmoji
			{
				get { return GroupKeytoEmoji(Key); }
			}

			public string[] Emojis { get; set; }

			static string GroupKeytoEmoji(string key)
			{
				// Any key other than the eight group constants shows "?".
				return key switch
				{
					GroupSmileysAndPeople => Emoji.GrinningFace.Sequence.AsString,
					GroupAnimalsAndNature => Emoji.BearFace.Sequence.AsString,
					GroupFoodAndDrink => Emoji.Hamburger.Sequence.AsString,
					GroupTravelAndPlaces => Emoji.Automobile.Sequence.AsString,
					GroupActivities => Emoji.SoccerBall.Sequence.AsString,
					GroupObjects => Emoji.LightBulb.Sequence.AsString,
					GroupSymbols => Emoji.InputSymbols.Sequence.AsString,
					GroupFlags => Emoji.CrossedFlags.Sequence.AsString,
					_ => "?",
				};
			}
		}
	}
}
