/*
 * GetID turns a friend's numeric uid into an invariant-culture string and returns null for a null
 * friend; GetLastUpdated always returns null.
 */
using System.Globalization;
using XCalendarApp.FacebookProvider.ProviderTypes;

namespace XCalendarApp.FacebookProvider
{
	public static class FriendExtensions
	{
		public static string GetID(this Friend friend)
		{
			if (friend == null)
			{
				return null;
			}
			return friend.uid.ToString(CultureInfo.InvariantCulture);
		}
		public static string GetLastUpdated(this Friend friend)
		{
			return null;
		}
	}
}
