/*
 * Each LateUpdate fits this camera's viewport rect to the screen area between two world-space
 * markers, as seen through sourceCamera, which falls back to Camera.main. For example, on a
 * 1000×800 screen with topLeft at (100,600) and bottomRight at (500,200), the rect is x 0.1, y
 * 0.25, width 0.4, height 0.5. The orthographic size then becomes fullSize × 0.5. Only topLeft's
 * active state decides whether the camera renders.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;
    Camera mCam;
    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }
    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            if (topLeft.gameObject.activeInHierarchy)
            {
                Vector3 topLeftPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 bottomRightPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);
                Rect newRect = new Rect();
                newRect.x = topLeftPoint.x / Screen.width;
                // Screen y grows upward, so the rect's bottom edge comes from bottomRight.
                newRect.y = bottomRightPoint.y / Screen.height;
                newRect.width = (bottomRightPoint.x - topLeftPoint.x) / Screen.width;
                newRect.height = (topLeftPoint.y - bottomRightPoint.y) / Screen.height;
                float newOrthographicSize = fullSize * newRect.height;
                // Update rect only if it changed
                if (newRect != mCam.rect)
                {
                    mCam.rect = newRect;
                }
                // Update orthographic size only if it changed
                if (mCam.orthographicSize != newOrthographicSize)
                {
                    mCam.orthographicSize = newOrthographicSize;
                }
                mCam.enabled = true;
            }
            else
            {
                mCam.enabled = false;
            }
        }
    }
}
