/*
 * Typed get and set for app settings over two abstract storage hooks that a derived class
 * implements. Each overload passes its value to GetValueOrDefault or AddOrUpdateValue with T
 * inferred from the argument type, so a key read through one overload should be written through
 * the same one. Colors are kept as hex text through the string overloads.
 */
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Extensions;

namespace BraneLin.Apps.Common.Settings;

public abstract class AppSettingsBase : IAppSettings
{
	protected abstract T? GetValueOrDefault<T>(string key, T? defaultValue = default(T?));
	protected abstract void AddOrUpdateValue<T>(string key, T? value);

    public string GetSetting(string key, string defaultValue)
    {
        // The null-forgiving operator hides a null that the storage hook is allowed to return.
        return GetValueOrDefault(key, defaultValue)!;
    }

    public void SetSetting(string key, string value)
    {
        AddOrUpdateValue(key, value);
    }

    public short GetSetting(string key, short defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, short value)
    {
        AddOrUpdateValue(key, value);
    }

    public int GetSetting(string key, int defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, int value)
    {
        AddOrUpdateValue(key, value);
    }

    public int? GetSetting(string key, int? defaultValue)
    {
        // Only a null default is accepted; any other value throws ArgumentException before storage
        // is touched.
        if (defaultValue != null)
            throw new ArgumentException("Default moet altijd null zijn anders werkt het niet ?!/!?");

        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, int? value)
    {
        AddOrUpdateValue(key, value);
    }

    public DateTime GetSetting(string key, DateTime defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, DateTime value)
    {
        AddOrUpdateValue(key, value);
    }

    public bool GetSetting(string key, bool defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, bool value)
    {
        AddOrUpdateValue(key, value);
    }

    public TEnum GetSetting<TEnum>(string key, TEnum defaultValue) where TEnum : Enum
    {
        // T is the concrete enum type here, so GetSetting(key, DayOfWeek.Monday) calls
        // GetValueOrDefault<DayOfWeek>.
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting<TEnum>(string key, TEnum value) where TEnum : Enum
    {
        AddOrUpdateValue(key, value);
    }

    public Guid GetSetting(string key, Guid defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    public void SetSetting(string key, Guid value)
    {
        AddOrUpdateValue(key, value);
    }

    public Guid? GetSetting(string key, Guid? defaultValue)
    {
        return GetValueOrDefault(key, defaultValue);
    }

    
    public void SetSetting(string key, Guid? value)
    {
        AddOrUpdateValue(key, value);
    }

	public Color GetSetting(string key, Color xColor)
	{
		// The default color is turned into hex first, so whatever text comes back, stored or
		// default, goes through FromHexString.
		var tx = GetSetting(key, xColor.ToHexString());
		return tx.FromHexString();
	}

	public void SetSetting(string key, Color xColor)
	{
		SetSetting(key, xColor.ToHexString());
	}
}
