/*
 * Turns touch input into callbacks for holding, dragging and two-finger pinching. Each frame,
 * Update samples Input. The touch count drives isTouch, whose changes raise OnHoldChanged. Exactly
 * two touches set isPinch, whose changes raise OnPinchStart and OnPinchEnd. While pinching, the
 * change in finger spacing is added to pinchAmount, raising OnPinchChanged. NGUI press and drag
 * messages also reach this object as the fall-through target and raise the hold and touch
 * callbacks, so OnHoldChanged can come from either path. isTouchEnabled gates both paths.
 */
using UnityEngine;

public class PYTapController : Singleton<PYTapController>
{
    public delegate void delegateOnHoldChanged(bool isHold);
    public delegate void delegateOnTouch(Vector3 deltaPosition, Vector3 screenPosition);
    public delegate void delegateOnTouchStart();
    public delegate void delegateOnTouchEnd();
    public delegate void delegateOnPinchChanged(float delta, float amount);
    public delegate void delegateOnPinchStart();
    public delegate void delegateOnPinchEnd();

    //Define public event interfaces
	public delegateOnHoldChanged OnHoldChanged;
    public delegateOnTouch OnTouch;
    public delegateOnTouchStart OnTouchStart;
    public delegateOnTouchEnd OnTouchEnd;
    public delegateOnPinchChanged OnPinchChanged;
    public delegateOnPinchStart OnPinchStart;
    public delegateOnPinchEnd OnPinchEnd;

    public bool isTouchEnabled = true;
    public bool isPinchEnabled = true;

    [SerializeField]
    private float _pinchAmount;

    [SerializeField]
    private bool _isPinch;

    public float pinchAmount
    {
        get
        {
            return _pinchAmount;
        }
        set
        {
            // Listeners receive both the change and the new total.
            var delta = value - _pinchAmount;
            _pinchAmount = value;

            if (OnPinchChanged != null)
            {
                OnPinchChanged(delta, value);
            }
        }
    }

    public bool isPinch
    {
        get
        {
            return _isPinch;
        }
        set 
        {
            // Start and end events fire only on a real change; assigning the same value is silent.
            if (_isPinch != value)
            {
                _isPinch = value;

                if (_isPinch)
                {
                    if (OnPinchStart != null)
                    {
                        OnPinchStart();
                    }
                }
                else
                {
                    if (OnPinchEnd != null)
                    {
                        OnPinchEnd();
                    }
                }
            }
        }
    }

    void Start()
    {
        // NGUI sends events that no other object receives to this object, which is how OnPress,
        // OnDrag and the drag start and end handlers get called.
        UICamera.fallThrough = gameObject;
    }

    void OnPress(bool isDown)
    {
        if (isTouchEnabled)
        {
            if (OnHoldChanged != null)
            {
                OnHoldChanged(isDown);
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (isTouchEnabled)
        {
			if (OnTouch != null)
			{
				// This pairs NGUI's drag delta with the last touchPosition sampled in UpdateInput.
				OnTouch(delta, touchPosition);
			}
		}
    }

    void OnDragStart()
    {
        if (isTouchEnabled)
        {
            if (OnTouchStart != null)
            {
                OnTouchStart();
            }
        }
    }

    void OnDragEnd()
    {
        if (isTouchEnabled)
        {
            if (OnTouchEnd != null)
            {
                OnTouchEnd();
            }
        }
    }
    
    [SerializeField]
    private Vector3 _touchPosition;

    [SerializeField]
    private Vector3 _prevTouchPosition;

    public Vector3 touchPosition
    {
        get
        {
            return _touchPosition;
        }
        set
        {
            // Each assignment shifts the old value into the previous slot, so touchPositionDelta
            // is the movement between the last two assignments.
            _prevTouchPosition = _touchPosition;
            _touchPosition = value;
        }
    }

    public Vector3 touchPositionDelta
    {
        get
        {
            if (isTouch)
            {
                return _touchPosition - _prevTouchPosition;
            }

            return Vector3.zero;
        }
    }

    [SerializeField]
    private bool _isTouch;

    [SerializeField]
    private bool _prevIsTouch;

    public bool isTouch
    {
        get
        {
            return _isTouch;
        }
        set
        {
            // The previous state is recorded on every set, even when unchanged, so UpdateTouch
            // compares against the state before the latest assignment.
            _prevIsTouch = _isTouch;

            if (_isTouch != value)
            {
                if (OnHoldChanged != null)
                {
                    OnHoldChanged(value);
                }
            }

            _isTouch = value;
        }
    }

    [SerializeField]
    private int _touchCount;

    [SerializeField]
    private int _prevTouchCount;

    public int touchCount
    {
        get
        {
            return _touchCount;
        }
        set
        {
            _prevTouchCount = _touchCount;
            _touchCount = value;

            // Setting touchCount is what drives isTouch and OnHoldChanged each frame.
            isTouch = touchCount > 0;
        }
    }

    void UpdateInput()
    {
        if (isTouchEnabled)
        {
            touchCount = Input.touchCount;

            // Only exactly two touches count as a pinch; a third finger ends it.
            isPinch = Input.touchCount == 2;

            if (isTouch)
            {
                touchPosition = Input.GetTouch(0).position;
            }

            UpdatePinch();
        }
    }

    void Update()
    {
        UpdateInput();
    }

    /// <summary>
    /// Handles one-finger input and returns false during a pinch without raising anything. OnTouch
    /// fires only when the touch count is unchanged, so a frame where a finger is added or lifted
    /// sends no delta.
    /// </summary>
    private bool UpdateTouch()
    {
        if (!isPinch)
        {
            if (isTouch)
            {
                touchPosition = Input.GetTouch (0).position;

                if (!_prevIsTouch && OnTouchStart != null)
                {
                    OnTouchStart();
                }

                if (_prevTouchCount == touchCount)
                {
                    if (OnTouch != null)
                    {
                        OnTouch(touchPositionDelta, touchPosition);
                    }
                }
            }
            else if (_prevIsTouch && OnTouchEnd != null)
            {
                OnTouchEnd();
            }

            return true;
        }

        return false;
    }

    private bool UpdatePinch()
    {
        if (isPinchEnabled && isPinch)
        {
            pinchTouch1 = Input.GetTouch(0);
            pinchTouch2 = Input.GetTouch(1);

            Vector2 t1Prev = pinchTouch1.position - pinchTouch1.deltaPosition;
            Vector2 t2Prev = pinchTouch2.position - pinchTouch2.deltaPosition;

            float distPrev = (t1Prev - t2Prev).magnitude;
            float distCur = (pinchTouch1.position - pinchTouch2.position).magnitude;

            // For example, fingers that were 100 apart and are now 120 apart give -10. Spreading
            // lowers pinchAmount, and pinching in raises it.
            var distDelta = (distPrev - distCur) * 0.5f;

            pinchAmount += distDelta;

            return true;
        }

        return false;
    }

    /// <summary>
    /// These keep the last touches read during a pinch and keep their values after it ends.
    /// </summary>
    private Touch pinchTouch1;
    private Touch pinchTouch2;

    public Touch pinchThumb
    {
        get
        {
            // The thumb is the leftmost touch and the index the rightmost. On equal x both
            // properties return pinchTouch2.
            var thumb = (pinchTouch1.position.x < pinchTouch2.position.x) ? pinchTouch1 : pinchTouch2;

            return thumb;
        }
    }

    public Touch pinchIndex
    {
        get
        {
            var index = (pinchTouch1.position.x > pinchTouch2.position.x) ? pinchTouch1 : pinchTouch2;

            return index;
        }
    }
}
