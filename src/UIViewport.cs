/*
 * Each LateUpdate, projects two world-space anchors through a source camera and makes this
 * camera's normalized viewport the screen box between them, with orthographic size scaled by that
 * box's height. The camera is turned off while the top-left anchor is inactive in the hierarchy,
 * and the component also runs in edit mode.
 */
using UnityEngine;

//----------------------------------------------
// Doesn't the current camera support viewports?
// Use this script then.
//----------------------------------------------

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		// Without an assigned camera, the main camera is used for projection.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
            if (topLeft.gameObject.activeInHierarchy) {
                var tl = sourceCamera.WorldToScreenPoint(topLeft.position);
                var br = sourceCamera.WorldToScreenPoint(bottomRight.position);

                // Screen y grows upward, so the bottom-right anchor gives the lower edge. Example:
                // 1000x500 screen, tl (100,400), br (300,100) gives x 0.1, y 0.2, width 0.2,
                // height 0.6.
                var rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
                                    (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

                // Continuing the example, height 0.6 with fullSize 1 gives an orthographic size of
                // 0.6.
                var size = fullSize * rect.height;

                // Assigns only on change, which avoids redundant writes each frame.
                if (rect != mCam.rect) {
                    mCam.rect = rect;
                }

                if (mCam.orthographicSize != size) {
                    mCam.orthographicSize = size;
                }
                mCam.enabled = true;
            } else {
                mCam.enabled = false;
            }
		}
	}
}
