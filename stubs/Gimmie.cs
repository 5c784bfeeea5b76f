// Stand-in for the Gimmie rewards plug-in (GimmieBinding): prints what it is asked.
using UnityEngine;

public static class GimmieBinding
{
	public static void GimmieLogin(string userId) { Engine.Print("GIMMIE LOGIN " + userId); }

	public static void GimmieRewards() { Engine.Print("GIMMIE REWARDS"); }

	public static void GimmieTriggerEvent(string eventName) { Engine.Print("GIMMIE EVENT " + eventName); }

	public static void UpdateCountry(string countryId) { Engine.Print("GIMMIE COUNTRY " + countryId); }
}
