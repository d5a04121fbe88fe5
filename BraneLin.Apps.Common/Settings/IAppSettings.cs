/*
 * Stores plain application settings by string key, with a get and set pair for each supported
 * value type; each getter takes a default value.
 */
#nullable disable
using System;
using BraneLin.Apps.Common.Drawing;

namespace BraneLin.Apps.Common.Settings;

public interface IAppSettings
{
	/// <summary>
	/// The type of the default value selects the overload, so it also fixes which value type is
	/// read.
	/// </summary>
	string GetSetting(string key, string defaultValue);
	void SetSetting(string key, string value);

	short GetSetting(string key, short defaultValue);
	void SetSetting(string key, short value);

	int GetSetting(string key, int defaultValue);
	void SetSetting(string key, int value);

	int? GetSetting(string key, int? defaultValue);
	void SetSetting(string key, int? value);

	DateTime GetSetting(string key, DateTime defaultValue);
	void SetSetting(string key, DateTime value);

	bool GetSetting(string key, bool defaultValue);
	void SetSetting(string key, bool value);

	/// <summary>
	/// One generic pair covers every enum type.
	/// </summary>
	TEnum GetSetting<TEnum>(string key, TEnum defaultValue) where TEnum : Enum;
	void SetSetting<TEnum>(string key, TEnum value) where TEnum : Enum;

	Guid GetSetting(string key, Guid defaultValue);
	void SetSetting(string key, Guid value);

	Guid? GetSetting(string key, Guid? defaultValue);
	void SetSetting(string key, Guid? value);

	/// <summary>
	/// Colour values use the Color type from the Drawing namespace.
	/// </summary>
	Color GetSetting(string key, Color xColor);
	void SetSetting(string key, Color xColor);
}
