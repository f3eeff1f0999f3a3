/*
 * Shows the average frames per second in a GUIText, toggled with the 0 key. It averages each
 * frame's rate over updateInterval seconds and refreshes the text once per interval.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(GUIText))]
[AddComponentMenu("Shooter Engine/GUI/FPS Counter")]

public class FramesPerSecond : MonoBehaviour 
{
	public float 					updateInterval;
	public bool 					show;
	private GUIText 				gui;

	private float 					accum; 
	private int 					frames; 
	private float 					timeleft;
	
	public FramesPerSecond()
	{
		updateInterval = 0.5f;
	}

	public virtual void Start() 
	{
		gui = GetComponent<GUIText>();
		
		timeleft = updateInterval;
	}
	
	public virtual void Update() 
	{	
		if(Input.GetKeyDown("0"))
			show = !show;
		
		if(show)
		{
			timeleft -= Time.deltaTime;
			// Frames with zero deltaTime are skipped, so the division never divides by zero.
			if(Time.deltaTime > 0.0f)
			{
				// Dividing timeScale by deltaTime gives the frame's rate; for example, deltaTime
				// 0.02 at timeScale 1 adds 50.
				accum += Time.timeScale / Time.deltaTime;
				++frames;
			}
			
			if(timeleft <= 0.0f)
			{
				gui.text = "" + (accum / frames) . ToString ("f2");
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}
		else
			gui.text = "";
	}
}
