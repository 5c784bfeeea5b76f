/// <summary>
/// Garage state of a locomotive: OBTAINED and CONSTRUCTED show as locked, FIXED as complete.
/// </summary>
public enum LOCOSTATE {
	OBTAINED = 0,
	CONSTRUCTED = 1,
	FIXED = 2
}
