/*
 * Maps an ApplicationMessageType to the drawable resource id used as its icon.
 */
using XCalendarApp.Common.Messages;

namespace XCalendarApp.Native.Droid.Views.Dialogs.Messages {
	public static class ApplicationMessageTypeExtensions {
		public static int GetMessageTypeIconResource( this ApplicationMessageType applicationMessageType ) {
			switch( applicationMessageType ) {
				case ApplicationMessageType.Information:
					return Resource.Drawable.main_message;
				case ApplicationMessageType.Success:
					return Resource.Drawable.main_message_success;
				// Every type other than Information and Success falls back to
				// messages_information.
				default:
					return Resource.Drawable.messages_information;
			}
		}
	}
}
