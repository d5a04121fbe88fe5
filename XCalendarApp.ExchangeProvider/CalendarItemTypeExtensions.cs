/*
 * Null-tolerant helpers for EWS items. GetID returns ItemId.Id, or null when the item or its id is
 * missing. GetLastUpdated formats LastModifiedTime with ToRfc3339String and returns null when that
 * time is DateTime.MinValue.
 */
using System;
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.ExchangeProvider.EWS;

namespace XCalendarApp.ExchangeProvider
{
	public static class CalendarItemTypeExtensions
	{
		public static string GetID(this CalendarItemType calendarItem)
		{
			if (calendarItem == null)
				return null;
			return GetID(calendarItem.ItemId);
		}


		public static string GetID(this ItemIdType itemIdType)
		{
			if (itemIdType == null)
				return null;
			return itemIdType.Id;
		}


		public static string GetLastUpdated(this CalendarItemType calendarItem)
		{
			if (calendarItem == null)
				return null;

			if (calendarItem.LastModifiedTime != DateTime.MinValue)
				return calendarItem.LastModifiedTime.ToRfc3339String();
			else
				return null;
		}
	}
}
