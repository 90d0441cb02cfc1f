using UnityEngine;

public class FPSIndicator : MonoBehaviour
{

	public float fps = 0.0F;
	public string fpsString="FPS:";
	private float updateInterval = 1;
	public int    frameCounter =0;
	private float timeleft;
	private float accum;
	void Start()
	{
		this.timeleft = this.updateInterval;
	}

	void OnGUI()
	{
		Rect labelRect = new Rect(10,Screen.height-50,100,50);
		GUILayout.BeginArea( labelRect);
		GUILayout.Box(this.fpsString);
		GUILayout.EndArea();
	}

	void Update()
	{
		// A frame that is paused, or pauses or resumes midway, has no rate: 0/0, 0 or 1/0 would spoil
		// the average, so it is not counted.
		if (Time.timeScale == 0 || Time.deltaTime == 0) return;
		this.timeleft -= Time.deltaTime;
		// Each frame adds its instantaneous rate scaled by timeScale. Averaging over the interval
		// gives the mean per-frame rate, not frames divided by seconds.
		accum += Time.timeScale/Time.deltaTime;
		++this.frameCounter;
		this.fps = accum/frameCounter;
		// Interval ended - update GUI text and start new interval
		if( this.timeleft <= 0.0 )
		{
			// The label only changes once timeleft reaches zero, about once per updateInterval
			// second.
			this.fpsString="FPS: "+((int)this.fps).ToString();
			this.timeleft = this.updateInterval;
			this.accum = 0.0F;
			this.frameCounter=0;
		}
		
	}
}
