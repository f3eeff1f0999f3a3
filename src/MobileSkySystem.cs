/*
 * Runs a day/night cycle in which time goes from 0 to 1 over dayInterval seconds, then wraps into
 * a new day. Each frame it turns the sun and moon lights around the sky. It samples gradient
 * textures at the current time to set sun colour, ambient light, fog and cloud tint, and it tints
 * the sky mesh by ambient brightness. Awake gathers renderers and lights before calling SetTime,
 * which jumps the clock and refreshes night lamps and sounds.
 */
using UnityEngine;

[System.Serializable]
public class MobileSkySystem : MonoBehaviour {

	private void Awake()
	{
		soundsScript = FindObjectOfType<DayNightSounds>();
		if(setRandomTimeOnStart) time = Random.Range(randomTimeMin, randomTimeMax);
		
		// The renderer references must exist before SetTime, because an earlier new time makes
		// SetTime swap the clouds texture through cr.
		sr = clearSkyMesh.GetComponent<Renderer>();
		cr = cloudsMesh.GetComponent<Renderer>();
		sunLight = sunDirectLight.GetComponent<Light>();
		moonLight = moonDirectLight.GetComponent<Light>();
		// The starting sky colour is kept so each frame can scale it by ambient brightness instead
		// of compounding earlier changes.
		initialSkyColor = sr.material.GetColor("_Color");
		
		cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
		
		transform.localScale *= scaleFactor;
		sunDirectLight.position = clearSkyMesh.position;
		moonDirectLight.position = clearSkyMesh.position;
		
		SetTime(time);
		
		sunBillboard.position = clearSkyMesh.position;
		moonBillboard.position = clearSkyMesh.position;
		
		// Each billboard copies its light's rotation, becomes its child, then moves back along the
		// light's forward axis by 0.9 of scaleFactor (900 units at 1000). This keeps it orbiting
		// just inside the sky as the light turns.
		sunBillboard.rotation = sunDirectLight.rotation;
		moonBillboard.rotation = moonDirectLight.rotation;
		
		sunBillboard.parent = sunDirectLight;
		moonBillboard.parent = moonDirectLight;
		
		sunBillboard.Translate(-Vector3.forward * scaleFactor*0.9f);		
		moonBillboard.Translate(-Vector3.forward * scaleFactor*0.9f);		
		
	}

	private void Update ()
	{
		// Time advances by 1/dayInterval per second, so with dayInterval 1800 a full cycle takes
		// 30 minutes.
		time += Time.deltaTime/dayInterval;

		// On passing 1 the clock resets to exactly 0, dropping any overshoot, and the day count
		// rises.
		if( time > 1.0f )
		{
			time = 0;
			day++;
		}

		// Only the x angle follows time, making one full 360 degree turn per day from the start
		// angles.
		sunDirectLight.localEulerAngles = new Vector3(sunStartAngles.x+time*360, sunStartAngles.y, sunStartAngles.z);
		moonDirectLight.localEulerAngles = new Vector3(moonStartAngles.x+time*360, moonStartAngles.y, moonStartAngles.z);
		
		cloudsMesh.Rotate( 0, cloudsSpeed*Time.deltaTime, 0);
		// Gradients are read at u = time and mid-height, so each texture's width maps left to
		// right across the day.
		Color currentSunColor = sunColorGradient.GetPixelBilinear(time, 0.5f);
		
		if(!caves) currentAmbientLight = customAmbientLight.GetPixelBilinear(time, 0.5f)*ambientMult;
		else currentAmbientLight = cavesAmbientColor;
		
		RenderSettings.ambientLight = currentAmbientLight;
		
		// Fog is darkened by the ambient grayscale: a grayscale of 0.2 gives fog at a fifth of its
		// gradient colour, times clearSkyMult.
		if(!caves) currentFogColor = customFogColor.GetPixelBilinear(time, 0.5f)*currentAmbientLight.grayscale*clearSkyMult;
		else currentFogColor = cavesFogColor;
		
		
		// Below water, fog uses ambient light multiplied by the underwater colour instead of the
		// computed fog colour.
		if(LevelStatus.underwaterScript != null && LevelStatus.underwaterScript.belowWater) RenderSettings.fogColor = currentAmbientLight * LevelStatus.underwaterScript.uColor;
		else RenderSettings.fogColor = currentFogColor; 
		
		Color cloudsTint = customCloudsTint.GetPixelBilinear(time, 0.5f);
		Color pureCloudsTint = cloudsTint*cloudsMult;
		// Only the colour channels get cloudsMult; alpha stays as sampled because it also gates
		// the texture swap below.
		pureCloudsTint.a = cloudsTint.a;
		cr.material.SetColor ( "_TintColor", pureCloudsTint);
		
		Color newClearSkyColor = initialSkyColor*currentAmbientLight.grayscale * clearSkyMult;
		newClearSkyColor.a = 1;
		
		sr.material.SetColor ( "_Color", newClearSkyColor);
		
		// Clouds are swapped at most once per day, and only after they have faded to near-zero
		// alpha.
		if(cloud < day && pureCloudsTint.a <= changeCloudsMinAlpha){
			cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
			cloud = day;
		}
		
		sunLight.color = currentSunColor;
		// Each light is on only while its billboard sits above the sky mesh's centre. The moon
		// additionally needs the player's flashlight and a quality level above 4.
		sunLight.enabled = !caves && GameStatus.enableLights && sunBillboard.position.y > clearSkyMesh.position.y;
		moonLight.enabled = !caves && LevelStatus.player != null && LevelStatus.player.flashlight && QualitySettings.GetQualityLevel() > 4 && GameStatus.enableLights && moonBillboard.position.y > clearSkyMesh.position.y;
		
		if(affectTerrain && Terrain.activeTerrain) Terrain.activeTerrain.terrainData.wavingGrassTint = currentAmbientLight;
		
		if(nightLightsRoot != null) CheckNightLights();
	}

	public void SetTime(float newTime)
	{
	
		// An earlier time counts as the next day: setting 0.2 while time is 0.7 adds one day and
		// picks new clouds.
		if(newTime < time)
		{
			day++;
			cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
			cloud = day;
		}
		
		time = newTime;
		if(nightLightsRoot != null) 
		{
			// switched is set to the state before the new time, so CheckNightLights switches the
			// lamps to the new time.
			switched = time >= nightEnd && time <= nightStart;
			CheckNightLights();
		}
		if(soundsScript != null) soundsScript.SetupSounds();
		
		if(LevelStatus.baseSeige.Count > 0)
		{
		foreach( BaseSeige i in LevelStatus.baseSeige)
		{
		i.time = -1;
		i.SetTime();
		}
		
		}
	}
	
	public string GetTime(float anyTime, bool showSeconds)
	{
	// Any negative argument means the current sky time.
	if(anyTime < 0) anyTime = time;
	// The 0 to 1 range maps onto 24 hours: 0.5 gives 43200 seconds, which is 12 hours and 0
	// minutes.
	float timeInSeconds = anyTime*24*60*60;
	float hours = Mathf.Floor(timeInSeconds/3600);
	float minutes = Mathf.Floor((timeInSeconds%3600)/60);
	float seconds = Mathf.Floor((timeInSeconds%3600)%60);
			
	// Values below 10 get a leading zero, and seconds are added only when showSeconds is true, so
	// 0.75 gives 18:00 or 18:00:00.
	return ((hours>=10) ? hours+":" : "0"+hours+":") + ((minutes>=10) ? minutes.ToString() : "0"+minutes) + ((showSeconds) ? ":"+((seconds>=10) ? seconds.ToString() : "0"+seconds) : "");
	}

	public void CheckNightLights()
	{

		// switched records whether the lamps are on, so SetActive runs only when day and night
		// change, not every frame.
		if(switched && time >= nightEnd && time <= nightStart)
		{
		nightLightsRoot.SetActive(false);
		switched = false;
		}
		else if(!switched && (time < nightEnd || time > nightStart)) 
		{
		nightLightsRoot.SetActive(true);
		switched = true;
		}
	}
	
	[HideInInspector]
	public DayNightSounds soundsScript;
	
	//affect object scale
	public float scaleFactor = 1000.0f;

	//lenght of a day in seconds
	public float dayInterval = 1800.0f;
	
	//avaliable time range: 0-1, where 0.5 is midday
	public float time = 0.4f;
	
	public bool setRandomTimeOnStart;
	public float randomTimeMin;
	public float randomTimeMax = 1;

	//unlit color values according to day/night
	public Texture2D customAmbientLight;
	public float ambientMult = 1;
	//fog color
	public Texture2D customFogColor;

	//color of clouds matching shadows
	public Texture2D customCloudsTint;

	public float cloudsMult = 1;
	/// <summary>
	/// A cloud tint alpha at or below this value allows the clouds texture to be swapped.
	/// </summary>
	public float changeCloudsMinAlpha = 0.0001f;

	[HideInInspector]
	public int day = 1;
	/// <summary>
	/// Holds the day of the last cloud swap; starting at 0 lets day 1 swap once the clouds fade.
	/// </summary>
	private int cloud;
	//array of clouds images when clouds change
	public Texture2D[] clouds;

	//sky object with cloud rendering shader
	public Transform cloudsMesh;
	//rotation speed of clouds
	public float cloudsSpeed = 0.333f;

	//sky plane with color affected by night and day
	public Transform clearSkyMesh;

	public float clearSkyMult = 1;

	//renderer components of clouds and clear sky meshes
	private Renderer cr;
	private Renderer sr;

	//color gradient of sun billboard and directional light
	public Texture2D sunColorGradient;

	//directional light rotated around the sky
	public Transform sunDirectLight;

	//initial angles of both directional lights
	public Vector3 sunStartAngles = new Vector3(-90.0f, 270.0f, 0);

	//billboard sprite of sun, which location should depend on sun direct light
	public Transform sunBillboard;

	//some unity directional lights
	public Transform moonDirectLight;
	public Vector3 moonStartAngles = new Vector3(90.0f, 0, 0);

	//billboard sprite of moon, position dependent on moon direct light
	public Transform moonBillboard;

	//components of billboards, so the intencity can be tweaked and color changed
	private Light sunLight;
	private Light moonLight;


	//terrains grass shaded with sky ambient lighting
	public bool affectTerrain;


	[HideInInspector]
	public Color currentAmbientLight;
	[HideInInspector]
	public Color currentFogColor;
	
	private Color initialSkyColor;
	
	public float baseFlashlight = 0.25f;

	public GameObject nightLightsRoot;
	/// <summary>
	/// Night spans midnight: with these defaults, time 0.1 or 0.9 is night and 0.5 is not.
	/// </summary>
	public float nightStart = 0.8f;
	public float nightEnd = 0.22f;
	
	[HideInInspector]
	public bool switched;
	
	public bool caves;
	public Color cavesAmbientColor;
	public Color cavesFogColor;
	
	public float lightmapGain = 1.0f;
	public float lightmapKnee = 0.5f;
	public float lightmapCompress = 0.33f;
}
