using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Licenses;

internal class LicenseStore : ILicenseStore
{
	private readonly IAppSettings _applicationSettings;
	private readonly IApplicationInfo _applicationInfo;
	/// <summary>
	/// Holds the first answer per license name; later changes to settings made outside this
	/// instance are not seen.
	/// </summary>
	private readonly Dictionary<string, bool> _licenseCache = new Dictionary<string, bool>();
	public LicenseStore(IAppSettings appSettings, IApplicationInfo applicationInfo)
	{
		_applicationSettings = appSettings;
		_applicationInfo = applicationInfo;
	}

	public bool HasLicense(string licenseName)
	{
		// Cached false results are returned too, so a missing license is not re-read until
		// AddLicense runs.
		if (_licenseCache.ContainsKey(licenseName))
		{
			return _licenseCache[licenseName];
		}
		bool hasLicense = false;
		// An absent setting yields the empty default and counts as unlicensed without hashing.
		var licenseValue = _applicationSettings.GetSetting(licenseName, "");
		if (!String.IsNullOrEmpty(licenseValue))
		{
			hasLicense = IsValid(licenseName, licenseValue);
		}
		_licenseCache[licenseName] = hasLicense;
		return hasLicense;
	}

	public void AddLicense(string licenseName)
	{
		var licenseKey = GenerateLicenseKey(licenseName);
		_applicationSettings.SetSetting(licenseName, licenseKey);
		_licenseCache[licenseName] = true;
	}

	public void RevokeLicense(string licenseName)
	{
		// This marker can never equal a lowercase hex key, so it fails validation after a restart
		// too.
		_applicationSettings.SetSetting(licenseName, "INVALID");
		_licenseCache[licenseName] = false;
	}

	bool IsValid(string licenseName, string licenseKey)
	{
		var compareToLicense = GenerateLicenseKey(licenseName);
		return compareToLicense == licenseKey;

	} 

	/// <summary>
	/// The key depends on the application id, so a key stored under another app id does not
	/// validate.
	/// </summary>
	string GenerateLicenseKey(string licenseName)
	{
		var appId = _applicationInfo.ApplicationId;
		var licencePlusAppId = $"{licenseName}{appId}";
		using (MD5 md5Hash = MD5.Create())
		{
			// Convert the input string to a byte array and compute the hash.
			return GetHash(md5Hash, licencePlusAppId);

		}
	}

	static string GetHash(HashAlgorithm hashAlgorithm, string input)
	{
		// Convert the input string to a byte array and compute the hash.
		var data = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		var sBuilder = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			// Lowercase two-digit hex gives 32 characters for MD5's 16 bytes; the comparison in
			// IsValid is case-sensitive.
			sBuilder.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sBuilder.ToString();
	}
}
