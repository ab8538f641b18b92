using UnityEngine;

public class FPSText : MonoBehaviour {

	// How often should the number update
	private float updateInterval = 0.5f;
	
	private float accum; // FPS accumulated over the interval
	private int frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	private string fpsString = string.Empty;
	private Canvas canvas;
	private UnityEngine.UI.Text label;

	// Use this for initialization
	void Start () {
		label = gameObject.GetComponent<UnityEngine.UI.Text> ();
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	void Update () {

		// Without a Text component on the same object, this does nothing.
		if (label != null) {
			timeleft -= Time.deltaTime;
			// Adds the frame's rate scaled by timeScale: 60 per frame at 60 fps, and 0 while
			// paused.
			accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
			++frames;

			// Interval ended - update GUI text and start new interval
			if( timeleft <= 0.0 )
			{
				// The mean of the per-frame rates over the interval, rounded to a whole number for
				// display.
				float fps = accum / frames;
				fpsString = System.String.Format(" FPS: {0:F0}", fps);
				label.text = fpsString;
				timeleft = updateInterval;
				accum = 0.0F;
				frames = 0;
			}
		}
	}
}
