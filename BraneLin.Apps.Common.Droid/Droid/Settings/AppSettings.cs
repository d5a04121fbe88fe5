/*
 * Stores typed settings in the app's default shared preferences, behind the get and put hooks of
 * AppSettingsBase. Each value is written with a preference type chosen from the TypeCode of T,
 * after Nullable<T> is unwrapped, and is read back through the matching getter. So a key must be
 * read with the same type it was written with. All access goes through one lock, and reading a
 * missing key stores and returns the default.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Runtime;
using AndroidX.Preference;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Droid.Settings
{
	[Preserve(AllMembers = true)]
	class AppSettings : AppSettingsBase
	{
		protected override T GetValueOrDefault<T>(string key, T defaultValue = default)
		{
			lock (locker)
			{
				// The lock is held across the whole read, including the nested Contains and
				// AddOrUpdateValue calls, which take the same lock again. C# locks are reentrant,
				// so this does not block.
				return GetValueOrDefaultCore(key, defaultValue);
			}
		}

		private T GetValueOrDefaultCore<T>(string key, T defaultValue)
		{
			var typeOf = typeof(T);

			if (typeOf.IsGenericType && typeOf.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				typeOf = Nullable.GetUnderlyingType(typeOf);
			}

			// A missing key is filled with the default so later reads find it. For a nullable T
			// with a null default, AddOrUpdateValue removes the key instead; reading an absent
			// int? with default null leaves the key absent and returns null.
			if (!Contains(key))
			{
				AddOrUpdateValue(key, defaultValue);
				return defaultValue;
			}

			object value;

			using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
			{
				value = null;
				var typeCode = Type.GetTypeCode(typeOf);

				switch (typeCode)
				{
					case TypeCode.Boolean:
						value = prefs.GetBoolean(key, Convert.ToBoolean(defaultValue));
						break;
					case TypeCode.Int64:
						value = prefs.GetLong(key, Convert.ToInt64(defaultValue));
						break;
					case TypeCode.String:
						value = prefs.GetString(key, Convert.ToString(defaultValue));
						break;
					case TypeCode.Int32:
						var intValue = (defaultValue == null) ? 0 : Convert.ToInt32(defaultValue);
						value = prefs.GetInt(key, intValue);
						break;
					case TypeCode.Int16:
						var shortValue = (defaultValue == null) ? (short)0 : Convert.ToInt16(defaultValue);
						// Int16 values are held as preference ints and narrowed back on read.
						value = (short)prefs.GetInt(key, shortValue);
						break;
					case TypeCode.DateTime:
						if (prefs.Contains(key))
						{
							// DateTime is stored as UTC ticks. Local 10:00 at UTC+2 is written as
							// the ticks of 08:00 UTC and read back as 10:00 local.
							long ticks = prefs.GetLong(key, 0);

							// Generate a UTC DateTime from chosen ticks
							var utc = new DateTime(ticks, DateTimeKind.Utc);

							// Return this UTC instance of DateTime in local time
							value = utc.ToLocalTime();
						}
						else
						{
							return defaultValue;
						}
						break;
					case TypeCode.Decimal:
						// Decimal and Double are stored as invariant-culture strings, so 1.5 is
						// kept as "1.5" under any device culture and is parsed the same way.
						value = Convert.ToDecimal(prefs.GetString(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
						break;
					case TypeCode.Double:
						value = Convert.ToDouble(prefs.GetString(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
						break;
					case TypeCode.Single:
						value = prefs.GetFloat(key, (defaultValue == null) ? 0f : Convert.ToSingle(defaultValue));
						break;
					default:
						if (typeOf == typeof(Guid))
						{
							var gValue = Guid.Empty;
							// A stored string that does not parse leaves Guid.Empty.
							Guid.TryParse(prefs.GetString(key, Guid.Empty.ToString()), out gValue);
							value = gValue;
						}
						else
						{
							throw new ArgumentException($"Value of type {typeOf.Name} is not supported.");
						}
						break;
				}
				return (value != null) ? (T)value : defaultValue;
			}
		}

		protected override void AddOrUpdateValue<T>(string key, T value)
		{
			var typeOf = typeof(T);
			bool isNullable = false;

			if (typeOf.IsGenericType && typeOf.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				isNullable = true;
				typeOf = Nullable.GetUnderlyingType(typeOf);
			}

			var typeCode = Type.GetTypeCode(typeOf);

			AddOrUpdateValue(key, value, typeCode, typeOf, isNullable);
		}

		private readonly object locker = new();

		private void AddOrUpdateValue(string key, object value, TypeCode typeCode, Type typeOf, bool nullable)
		{
			lock (locker)
			{
				// Null for a nullable type clears the key instead of writing, so Contains
				// afterwards reports false.
				if (nullable && value == null)
				{
					Remove(key);
					return;
				}

				using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
				{
					using (var editor = prefs.Edit())
					{
						switch (typeCode)
						{
							case TypeCode.Decimal:
								editor.PutString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
								break;
							case TypeCode.Boolean:
								editor.PutBoolean(key, Convert.ToBoolean(value));
								break;
							case TypeCode.Int64:
								editor.PutLong(key, Convert.ToInt64(value, CultureInfo.InvariantCulture));
								break;
							case TypeCode.String:
								editor.PutString(key, Convert.ToString(value));
								break;
							case TypeCode.Double:
								string doubString = Convert.ToString(value, CultureInfo.InvariantCulture);
								editor.PutString(key, doubString);
								break;
							case TypeCode.Int32:
								editor.PutInt(key, (int)value);
								break;
							case TypeCode.Int16:
								editor.PutInt(key, (short)value);
								break;
							case TypeCode.Single:
								editor.PutFloat(key, (float)value);
								break;
							case TypeCode.DateTime:
								editor.PutLong(key, ((DateTime)value).ToUniversalTime().Ticks);
								break;
							default:
								if (typeOf == typeof(Guid))
								{
									editor.PutString(key, ((Guid)value).ToString());
								}
								else
								{
									throw new ArgumentException($"Value of type {value.GetType().Name} is not supported.");
								}
								break;
						}

						// Commit writes synchronously, so a read right after this call sees the
						// new value.
						editor.Commit();
					}
				}
			}
		}

		public void Remove(string key)
		{
			lock (locker)
			{
				using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
				{
					using (var editor = prefs.Edit())
					{
						editor.Remove(key);
						editor.Commit();
					}
				}
			}
		}

		public bool Contains(string key)
		{
			lock (locker)
			{
				using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
				{
					return prefs.Contains(key);
				}
			}
		}
	}
}
