using UnityEngine;

/// <summary>
/// Maps a separate camera's viewport onto the object this script is attached to.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class Viewport : MonoBehaviour
{
	/// <summary>
	/// Source game camera. If left blank, Camera.main will be used instead.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// Top left transform, if you want to specify the area using the screen coordinates.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// Bottom right transform, if you want to specify the area using the screen coordinates.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Full extent of the camera's orthographic size. Size can be scaled down based on the viewport rectangle.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	/// <summary>
	/// Set up the camera.
	/// </summary>

	void Start ()
	{
		// Viewport rect and size are written on this object's own camera, which RequireComponent
		// guarantees.
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Ensure that we're always in sync with the source camera.
	/// </summary>

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen points go to normalized viewport units; Rect starts at the bottom, so y comes
			// from the bottom-right corner. Example: on an 800x600 screen, corners at (200,450)
			// and (600,150) give x 0.25, y 0.25, width 0.5, height 0.5.
			Rect rect = new Rect(
				p0.x / Screen.width,
				p1.y / Screen.height,
				(p1.x - p0.x) / Screen.width,
				(p0.y - p1.y) / Screen.height);

			// Scaling orthographic size by the rect height keeps world units per pixel equal to
			// the full-screen view; with fullSize 1 and height 0.5, size becomes 0.5.
			float targetSize = fullSize * rect.height;
			// Assigned only on change to avoid rewriting the camera every frame, including in edit
			// mode.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != targetSize) mCam.orthographicSize = targetSize;
		}
	}
}
