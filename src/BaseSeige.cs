/*
 * Runs a siege near this object. A repeating distance check against the current camera decides,
 * while the camera is in range, whether a time-of-day window has opened and a random roll passes;
 * StartAttack then shows one random object plus the main object and switches the shared
 * LevelStatus.aiZone to the siege zone. The fields busy, entered and time carry state between
 * checks, and StopAttack undoes the attack and schedules the next window.
 */
using UnityEngine;

/// <summary>
/// Base seige. When the camera is within the active distance, an attack starts at a random time of day:
/// one of the random objects and the object are shown and the level's AI zone switches to the seige zone.
/// </summary>
[AddComponentMenu("Shooter Engine/ScenarioScripts/Base Seige")]
public class BaseSeige : MonoBehaviour 
{
	/// <summary>
	/// The current AI zone.
	/// </summary>
	public int currAiZone = 1;
	/// <summary>
	/// The active distance.
	/// </summary>
	public float activeDistance = 75;

	public void Awake(){
		t = transform;
		LevelStatus.baseSeige.Add(this);
	}

	public void OnEnable ()
	{
		StartChecking();
	}
	
	public void StartChecking ()
	{
		activated = false;
		entered = true;
		
		// A random first delay within one interval spreads the checks of several instances over
		// different frames.
		var sec = UnityEngine.Random.Range(0, updateInterval);
		InvokeRepeating("CheckLOD", sec, updateInterval);
	}
	
	public void CheckLOD ()
	{
		var dst = Vector3.Distance(t.position, LevelStatus.currCamera.position);
		activated = dst < activeDistance;
		
		if(activated && !busy)
		{
			// entered holds the previous check's result, so !entered means the camera has just
			// come into range, and the window is redrawn.
			if(time < 0 || !entered)
				SetTime();
			
			if(LevelStatus.aiZone == LevelStatus.player.levelStateMachine.seigeAiZone ||
				(!entered && Random.value <= Mathf.Clamp01(enteringProbability)))
			    StartAttack();
			else
			{
				var fulfilled = false;
				
				// When the window wraps past 1, for example time 0.98 and endTime 0.06, the sky
				// time must be after the start or before the end.
				if(time < endTime)
					fulfilled = LevelStatus.skySystem.time > time && LevelStatus.skySystem.time < endTime;
				else
					fulfilled = LevelStatus.skySystem.time > time || LevelStatus.skySystem.time < endTime;

				if(fulfilled)
				{
					if(Random.value <= Mathf.Clamp01(probability))
						StartAttack();
					else
						SetTime();
				}
			}
		}
		else if(activated && busy)
		{
			if(LevelStatus.aiZone != LevelStatus.player.levelStateMachine.seigeAiZone)
			{
				LevelStatus.aiZone = LevelStatus.player.levelStateMachine.seigeAiZone;
				// Action is sent only on the check where the camera has just come back into range
				// during an attack.
				if(!entered)
					SendMessage("Action", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(entered && !activated && busy)
		{
			if(LevelStatus.aiZone == LevelStatus.player.levelStateMachine.seigeAiZone)
				LevelStatus.aiZone = currAiZone;
		}
		
		entered = activated;
	}
	
	public void StartAttack ()
	{
		busy = true;
		
		if(LevelStatus.aiZone != LevelStatus.player.levelStateMachine.seigeAiZone)
			LevelStatus.aiZone = LevelStatus.player.levelStateMachine.seigeAiZone;
		
		var index = UnityEngine.Random.Range(0, randomObjects.Length);
		for(int i = 0; i < randomObjects.Length; i++)
			randomObjects[i].SetActive(i == index);
		
		if(@object != null)
			@object.SetActive(true);
	}
	
	public void StopAttack ()
	{
		for(int i = 0; i < randomObjects.Length; i++)
			randomObjects[i].SetActive(false);
		
		if(@object != null)
			@object.SetActive(false);

		if(LevelStatus.aiZone == LevelStatus.player.levelStateMachine.seigeAiZone)
			LevelStatus.aiZone = currAiZone;
		
		SetTime();
		
		busy = false;
	}
	
	public void SetTime ()
	{
		if(time < 0 || !entered)
			time = LevelStatus.skySystem.time + Random.Range(0, Mathf.Clamp01(0.0417f * timeMax));
        else
            time = LevelStatus.skySystem.time + Random.Range(Mathf.Clamp01(0.0417f * timeMin), Mathf.Clamp01(0.0417f * timeMax));
		
		// Times wrap into the range 0 to 1, so 0.98 plus 0.05 becomes 0.03.
		if(time > 1)
			time -= 1;
		
		endTime = time + Mathf.Clamp01(0.0417f * hoursActive);
		if(endTime > 1)
			endTime -= 1;
	}
	
	public void OnDisable ()
	{
		// Stops the repeating CheckLOD; OnEnable restarts it through StartChecking.
		CancelInvoke();
	}
	
	public void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, activeDistance);
	}
	
	/**
	 * @var updateInterval
	 * @var timeMin
	 * @var timeMax
	 * @var probability
	 * @var enteringProbability
	 * @var hoursActive
	 */

	public float updateInterval = 1.0f;
	public float timeMin = 0.3f;
	public float timeMax = 1.5f;
	public float probability = 1.0f;
	public float enteringProbability = 0.1f;
	public float hoursActive = 2.0f;
	[HideInInspector] public float time = -1;
	private Transform t;
	private float endTime = -1;
	private bool busy;
	private bool activated;
	private bool entered = true;
	public GameObject[] randomObjects;
	public GameObject @object;
}
