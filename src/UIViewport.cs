using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it sync with another camera, cloning its viewport rectangle.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Camera whose viewport should be used as this panel's clipping rectangle.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// Top-left and bottom-right bounds, if the source camera is orthographic.
	/// </summary>

	public Transform topLeft, bottomRight;

	/// <summary>
	/// Full size of the panel when the source camera is at the desired distance.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	/// <summary>
	/// Cache the camera and set the proper viewport rectangle.
	/// </summary>

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Update the viewport rectangle and the panel's scale, based on the target's position.
	/// </summary>

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 v = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 p = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Normalized viewport from the two markers' screen points. Screen y grows upward, so
			// the bottom-right marker gives the rect's y. On a 1000x500 screen, v=(100,400) and
			// p=(600,100) give (0.1, 0.2, 0.5, 0.6).
			Rect rect = new Rect(
				v.x / Screen.width,
				p.y / Screen.height,
				(p.x - v.x) / Screen.width,
				(v.y - p.y) / Screen.height);

			// Orthographic size scales with the fraction of screen height covered.
			float size = fullSize * rect.height;

			// Assigned only on change.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
