/// <summary>
/// Declares five game modes, each with an explicit integer from 0 to 4.
/// </summary>
public enum GAMEMODE {
	CAMPAIGN = 0,
	FREEPLAY = 1,
	RANDOM = 2,
	DUEL = 3,
	SECRET = 4
}
