// Stand-in for the Kiip rewards plug-in: prints what it is asked.
using UnityEngine;

public static class Kiip
{
	public static void saveMoment(string momentId) { Engine.Print("KIIP MOMENT " + momentId); }
}
