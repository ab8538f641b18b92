/*
 * Drives a camera from touch input. Pinches move a target zoom that Update eases toward, and drags
 * pan the camera in x and y. Panning slows as the camera nears movePositionLimits, and the camera
 * drifts back to the origin when no touch is held. Zoom is one value mapped linearly onto both
 * field of view (fovMin to fovMax) and local z (zMin to zMax). Start subscribes to PYTapController
 * events, so it must run before input has any effect.
 */
using UnityEngine;

public class Camera2DTouch : MonoBehaviour
{
    public bool isZoomEnabled = true;
    public bool isPinchEnabled = true;
    public bool isDragEnabled = true;

    public Vector3 movePositionLimits = new Vector3(200, 200, 0);

    public float pinchMax = 1f;
    public float pinchOffsetMin = -0.2f;
    public float pinchOffsetMax = 1.5f;
    public float pinchMin;
    public float pinchSpeed = 0.05f;

    public float zoomSpeed = 5f;
    public float moveSpeed = 2f;
    public float zMin;
    public float zMax;
    public float fovMin;
    public float fovMax;
    private Camera cam;

    [SerializeField]
    private float _zoom;
    private float targetZoom;

    [SerializeField]
    private Vector3 _position;
    public float zoom
    {
        get { return _zoom; }
        set
        {
            if(isZoomEnabled)
            {
                // The pinch offset range can go past 0 to 1, so field of view may go beyond its
                // bounds; e.g. zoom 1.5 with fov 30 to 60 gives 75.
                value = Mathf.Clamp(value, pinchOffsetMin, pinchOffsetMax);
                if (_zoom != value)
                {
                    _zoom = value;
                    UpdateZoom();
                }
            }
        }
    }
    public Vector3 position
    {
        get { return _position; }
        set
        {
            if (_position != value)
            {
                _position = value;
                UpdatePosition();
            }
        }
    }
    void Start()
    {
        PYTapController.instance.OnPinchChanged += delegate(float d, float a) 
        {
            if(isPinchEnabled)
                targetZoom = Mathf.Clamp(targetZoom + pinchSpeed * d, pinchOffsetMin, pinchOffsetMax); 
        };
        PYTapController.instance.OnTouch += delegate(Vector3 d, Vector3 p)
        {           
            if(isDragEnabled) { 
                Vector3 desiredDeltaPosition = p - d;
                // Unprojects both screen points at the camera's depth, so the drag delta comes out
                // in local units.
                Vector3 localDeltaPosition = (this.ScreenToLocalPosition(desiredDeltaPosition) - this.ScreenToLocalPosition(p));

                Vector3 positionLimits = Vector3.zero;
                // Speed drops linearly from 1 at the origin to 0 at the limit; e.g. x = 100 with
                // limit 200 gives 1 - 100/200 = 0.5, so the drag moves at half rate.
                Vector3 speed = new Vector3(GetSpeed(this.position.x, positionLimits.x, movePositionLimits.x), 
                                            GetSpeed(this.position.y, positionLimits.y, movePositionLimits.y),
                                            0f);
                this.position += Vector3.Scale(localDeltaPosition, speed);
            }
        };

        cam = PYUtil.GetComponent<Camera>(this.gameObject, false);
        // Inverts the UpdateZoom mapping; e.g. fov 45 in 30 to 60 gives 0.5. Starting targetZoom
        // at the same value keeps Update from moving the camera on the first frame.
        _zoom = (cam.fieldOfView - fovMin) / (fovMax - fovMin);
        targetZoom = _zoom;
    }
    float GetSpeed(float current, float target, float leeway)
    {
        return Mathf.Clamp01(1f - Mathf.Abs((current - target)/leeway));
    }
    void Update()
    {
        // Frame-rate-dependent easing; going through the property clamps the value and refreshes
        // the camera.
        this.zoom = Mathf.Lerp(this.zoom, this.targetZoom, this.zoomSpeed * Time.deltaTime);
        if(isDragEnabled && !PYTapController.instance.isTouch)
            this.position = Vector3.Lerp(this.position, Vector3.zero, this.moveSpeed * Time.deltaTime);
    }
    void UpdateZoom()
    {
        cam.fieldOfView = fovMin + (_zoom * (fovMax - fovMin));
        Vector3 pos = this.transform.localPosition;
        pos.z = zMin + (_zoom * (zMax - zMin));
        this.transform.localPosition = pos;
    }
    void UpdatePosition()
    {
        Vector3 pos = this.transform.localPosition;
        pos.x = _position.x;
        pos.y = _position.y;
        this.transform.localPosition = pos;
    }
    Vector3 ScreenToLocalPosition(Vector3 screenPosition)
    {
        screenPosition.z = this.gameObject.transform.localPosition.z;
        Vector3 pos = cam.ScreenToWorldPoint(screenPosition);
        pos.x *= -1f;
        pos.y *= -1f;
        return pos;
    }
}
