/*
 * Moves a GUITexture's alpha between 0 and 0.5 by one step per call, so Fade is meant to be called
 * every frame. Fade(true) raises it, Fade(false) lowers it, and both directions share timeLeft,
 * which resets to fadeDuration once the limit is reached.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Fade GUITexture")]
[RequireComponent(typeof(GUITexture))]

public class FadeGUITexture : MonoBehaviour 
{
	public float 				fadeDuration;
	
	private GUITexture			gui;
	private float 				timeLeft;

	public FadeGUITexture()
	{
		fadeDuration = 0.5f;
	}
	
	public virtual void Awake() 
	{
		gui = GetComponent<GUITexture>();
		timeLeft = fadeDuration;
	}
	
	public virtual void Fade(bool direction)
	{
		var a = new float();
		if(direction)
		{
			if(gui.color.a < 0.5f)
			{
				timeLeft -= Time.deltaTime;
				// For example, with fadeDuration 0.5 and 0.25 s elapsed, a is 0.5, so fading in
				// gives alpha 0.25.
				a = timeLeft/fadeDuration;
				float k = (0.5f - (a*0.5f));
				
				var tempColR = gui.color;
				tempColR.a = k;
				gui.color = tempColR;
			}else
			{
				timeLeft = fadeDuration;
			}
		}else
		{
			if(gui.color.a > 0)
			{
				timeLeft -= Time.deltaTime;
				a = timeLeft/fadeDuration;
				float k = (a*0.5f);
				
				var tempColF = gui.color;
				
				tempColF.a = k;
				gui.color = tempColF;
			}else
			{
				timeLeft = fadeDuration;
			}
		}
	}
}
