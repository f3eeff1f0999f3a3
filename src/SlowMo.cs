/*
 * Eases Time.timeScale toward timeMultiplier, which the keypad plus and minus keys set. It keeps
 * every audio source's pitch equal to the time scale, except sources tagged excludeTag. Once the
 * multiplier is back at 1 and the scale is within 0.05 of it, both are snapped to 1.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Slow Motion")]
public class SlowMo : MonoBehaviour {

public float	timeMultiplier	=	1;
public float	smoothTime	=	0.8f;

public string	excludeTag		=	"InCamera";

private	bool	adjusted	=	false;
private float		tVelocity;

void  Update (){

// Nothing runs while paused, key input included.
if (Time.deltaTime == 0 || Time.timeScale == 0)
	return;

	if (adjusted) {

				var	t	=	Mathf.SmoothDamp(Time.timeScale, timeMultiplier, ref tVelocity, smoothTime);
  Time.timeScale = t;

		var sources	=	FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

		foreach(var i in sources)
			if (!i.CompareTag(excludeTag))
				i.pitch	=	Time.timeScale;

// Check when to stop
if (Time.timeScale > .95f && Time.timeScale < 1.05f && timeMultiplier == 1) {
	Time.timeScale = 1;
	foreach(var i in sources)
		if (!i.CompareTag(excludeTag))
			i.pitch = 1;

	adjusted = false;
	}

} else {
// Check when to start
	if (timeMultiplier != 1)
		adjusted = true;	
	}


// Adjusting multiplier

	if(Input.GetKeyDown("[+]")){
		// Doubling and halving step between 1, 0.5, 0.25 and 0.125, clamped to those limits.
		timeMultiplier*=2;
			if(timeMultiplier>1){
				timeMultiplier=1;
				}
		}	
	if(Input.GetKeyDown("[-]")){
		timeMultiplier/=2;
			if(timeMultiplier<0.125f){
				timeMultiplier=0.125f;
			}
		}
}

}
