/*
 * Plain classes whose lowercase member names match the Graph API JSON fields requested in
 * FacebookApi: events with places and times, paging links, error bodies, friends and the current
 * user.
 */
using System;
using System.Collections.Generic;

namespace XCalendarApp.FacebookProvider.ProviderTypes
{
	/// <summary>
	/// GetEvents uses these member names unchanged as a URL path segment, so renaming a member
	/// changes the request.
	/// </summary>
	public enum RSVPstatus
	{
		attending,
		created,
		maybe,
		interested,
		not_replied,
		declined
	}

	public class Event
	{
		/// <summary>
		/// This property is not among the requested fields; GetEvents sets it after the fetch.
		/// </summary>
		public RSVPstatus RsvpStatus { get; set; }
		public string id { get; set; }
		public string name { get; set; }
		public DateTime start_time { get; set; }
		public DateTime? end_time { get; set; }
		public string timezone { get; set; }
		[Obsolete]
		public bool is_date_only { get; set; }
		public string description { get; set; }
		public string location { get; set; }
		public DateTime updated_time { get; set; }
		public Profile owner { get; set; }
		public Place place { get; set; }
		public List<EventTime> event_times { get; set; }

		/// <summary>
		/// Equality compares only id. Two events with a null id count as equal, and GetHashCode
		/// matches this by hashing a null id to 0.
		/// </summary>
		public override bool Equals(object obj)
		{
			var item = obj as Event;

			if (item == null)
			{
				return false;
			}

			if (this.id == item.id)
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return id != null ? id.GetHashCode() : 0;
		}
	}

	public class EventTime
	{
		public string id { get; set; }
		public DateTime start_time { get; set; }
		public DateTime? end_time { get; set; }
	}

	public class Place
	{
		public string id { get; set; }
		public string name { get; set; }
		public Location location { get; set; }
		public decimal overal_rating { get; set; }
	}

	public class Location
	{
		public string city { get; set; }
		public uint city_id { get; set; }
		public string country { get; set; }
		public string country_code { get; set; }
		public decimal latitude { get; set; }
		public string located_in { get; set; }
		public decimal longitude { get; set; }
		public string name { get; set; }
		public string region { get; set; }
		public uint region_id { get; set; }
		public string state { get; set; }
		public string street { get; set; }
		public string zip { get; set; }
	}

	public class EventsResponse
	{
		public List<Event> data { get; set; }
		public Paging paging { get; set; }
	}

	public class FacebookError
	{
		public string message;
		public string type;
		/// <summary>
		/// HandleProviderResponseErrorContent uses this code to decide between an authorization
		/// exception and a formatted message.
		/// </summary>
		public int code;
		public int? error_subcode;
	}

	public class FacebookErrorResponse
	{
		public FacebookError error { get; set; }
	}

	public class Friend
	{
		public long uid { get; set; }
		public string name { get; set; }
		public string birthday_date { get; set; }
	}

	public class FriendsResponse
	{
		public List<Friend> data { get; set; }
	}

	public class Paging
	{
		public string previous;
		/// <summary>
		/// GetEvents keeps requesting this link until it is null.
		/// </summary>
		public string next;
	}

	public class Profile
	{
		public string id { get; set; }
		public string name { get; set; }
	}

	public class User
	{
		public string id { get; set; }
		public string email { get; set; }
	}
}
