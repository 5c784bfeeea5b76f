using UnityEngine;

/// <summary>
/// Holds this cell's position on the grid as a Vector2, set from outside.
/// </summary>
public class Grid : MonoBehaviour {
	public Vector2		gridIndex;
}
