/// <summary>
/// The view shown in Test2's operations window.
/// </summary>
public enum EnumOps {
	SCORE,
	ADVANCED,
	CHAT
}
