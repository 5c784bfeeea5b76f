// Stand-in for the ad-exchange plug-in's finish screen (ExchangerPluginAndroid): prints it, then ends the program as the real one closes the app.
using UnityEngine;

public static class ExchangerPluginAndroid
{
	public static void ShowFinishScreen(bool showAd, bool showRating)
	{
		Engine.Print("FINISH SCREEN");
		Application.Quit();
	}
}
