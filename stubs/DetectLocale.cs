// Stand-in for the locale helper (DetectLocale): the machine locale's country code, from LANG.
using System;

public static class DetectLocale
{
	/// <summary>The country part of LANG, read on every call ("id_ID.UTF-8" gives "ID"); "" when LANG has none.</summary>
	public static string DetectCountry()
	{
		string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
		int cut = lang.IndexOfAny(new[] { '.', '@' });
		if (cut >= 0) lang = lang.Substring(0, cut);
		int sep = lang.IndexOf('_');
		return sep >= 0 ? lang.Substring(sep + 1).ToUpperInvariant() : "";
	}
}
