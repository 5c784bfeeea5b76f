using UnityEngine;

/// <summary>
/// Holds this cell's position on the grid as a Vector2, set from outside.
/// </summary>
public class Grid : MonoBehaviour {
	public Vector2		gridIndex;
	
	// A press on this cell's collider starts a rail here.
	void OnMouseDown() {
		EventsManager.GridClick(gridIndex);
	}
	
	// Entering this cell with the finger still down drags the rail onto it.
	void OnMouseEnter() {
		if (Input.GetMouseButton(0)) {
			EventsManager.GridDrag(gridIndex);
		}
	}
	
	// Sent to the pressed cell when the finger lifts, wherever it is.
	void OnMouseUp() {
		EventsManager.GridDragEnd();
	}
}
