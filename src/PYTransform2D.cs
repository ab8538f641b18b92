using UnityEngine;

/// <summary>
/// Repeatedly adds amount to the transform's position, rotation or scale. Each addition is spread
/// over duration seconds, and a new one starts every interval seconds. Update counts down the
/// interval and arms canUpdate; UpdateTransform then applies the share of amount earned since the
/// last frame until the step is done.
/// </summary>
public class PYTransform2D : MonoBehaviour 
{
	public enum Type
	{
		Position, Rotation, Scale
	}

    public Type type;
    public float duration = 0.0f;
    public float interval = 0f;
    public bool worldSpace = false;

    public Vector3 amount;

    private Vector3 value    
    {
        get
        {
            switch (type)
            {
                case Type.Rotation:
                    return worldSpace ? this.transform.eulerAngles : this.transform.localEulerAngles;
                case Type.Scale:
                    // Transform has no world-space scale setter, so both branches use localScale.
                    return worldSpace ? this.transform.localScale : this.transform.localScale;
                case Type.Position:
                default:
                    return worldSpace ? this.transform.position : this.transform.localPosition;
            }
        }
        set
        {
            switch (type)
            {
                case Type.Rotation:
                    if (worldSpace)
                        this.transform.eulerAngles = value;
                    else
                        this.transform.localEulerAngles = value;
                    break;
                case Type.Scale:
                    if (worldSpace)
                        this.transform.localScale = value;
                    else
                        this.transform.localScale = value;
                    break;
                case Type.Position:
                default:
                    if (worldSpace)
                        this.transform.position = value;
                    else
                        this.transform.localPosition = value;
                    break;
            }
        }
    }

    private float counter = 0f;

    private float updateCounter = 0f;
    private bool canUpdate = false;

    #region MonoBehaviour functions

    void Update()
    {
        this.counter -= Time.deltaTime;
        // counter starts at 0, so the first step begins on the first frame. The timer keeps
        // counting during a step, and re-arming an active step changes nothing.
        if (this.counter < 0f)
        {
            this.counter = this.interval;
            this.canUpdate = true;
        }

        this.UpdateTransform(Time.deltaTime);
    }

    #endregion

    #region Private functions

    private void UpdateTransform(float dt)
    {
        if (canUpdate)
        {
            float lastCounter = updateCounter;
            if (duration > 0f)
                updateCounter += dt / this.duration;
            else
                updateCounter = 1f;
            // Adds only the new progress, capped at 1, so each step totals exactly amount; e.g.
            // duration 2, amount (0,0,90) and dt 0.5 add 22.5 per frame over four frames.
            value += (Mathf.Min(updateCounter, 1f) - lastCounter) * this.amount;

            if (updateCounter >= 1f)
            {
                canUpdate = false;
                updateCounter = 0f;
            }
        }
    }

    #endregion
}
