using UnityEngine;

//Plays day and night sounds, mixing both during day/night transitions and using underwater reverb
//This also plays custom "in house" and "in caves" sounds

[AddComponentMenu("Shooter Engine/Audio/Day Night Sounds")]
public class DayNightSounds : MonoBehaviour
{
	public AudioClip[]	daySounds;					//Morning sounds
	public AudioSource	daySoundsSource;			//AudioSource used for playing day Sounds
	public AudioClip[]	nightSounds;				//Night sounds
	public AudioSource	nightSoundsSource;			//AudioSource used for playing night Sounds
	public float		mixTime = 30.0f;			//Time in which both musics will be mixed, in seconds
	public GameObject	otherSounds;				//Gameobject with other sounds within, that should be toggled on or off depending on specific cases
	public AudioSource	cavesSoundSource;			//AudioSource used for caves sounds, which will only be played when the option for "caves" in the sky system is enabled
	public AudioSource	seaSoundSource;				//AudioSource used for sea sounds
	public Texture2D	seaSoundTexture;			//A texture used for sea sound volume
	public Rect			seaMapRectangle;			//Rectangle that will be used for the map, to match the terrain size with the texture
	[HideInInspector] public bool	inHouse;		//A toggle used to turn in house sounds while the player is inside a house
	[HideInInspector] public bool	accessedOutside = true;	//If the player goes to a house through an outside house, this will be true, so that sea sounds can't be played

	private bool	changed;

	/// <summary>
	/// These are fractions of a day, so 0.25 is a quarter of the way through the sky cycle and 0.75
	/// is three quarters.
	/// </summary>
	private float	dayStartTime	= 0.25f;			//Day start time, in game time
	private float	dayEndTime		= 0.75f;			//Day end time, in game time
	private float	origSeaVolume	= 1.0f;
	private float	origDayVolume	= 1.0f;
	private float	origNightVolume	= 1.0f;
	private float	currDayVolume;
	private float	currNightVolume;
	private float	dVelocity;
	private float	nVelocity;
		
	private float	mixDayTimer		= -1;
	private float	mixNightTimer	= -1;
	
	private AudioReverbZone	inHouseEffect;				//The Reverb Zone of the player's camera, set depending on the environment

	private float	seaSoundVolume;

	private float	newDayVolume;
	private float	newNightVolume;

#region Main Functions
	//The awake function is used here to both implement settings and set the start volumes
	public virtual void Awake ()
	{
		if(daySoundsSource == null && nightSoundsSource == null)
		{
			Debug.Log("No AudioSource was assigned for DayNightSounds script!");
			enabled = false;
			return;
		}
		
		if(cavesSoundSource != null)
		{
			cavesSoundSource.loop = true;
			cavesSoundSource.playOnAwake = false;

		}

		if(seaSoundSource != null)
		{
			// The sea volume from the inspector is the maximum. The texture lookup in Update
			// scales it down by location.
			origSeaVolume = seaSoundSource.volume;
			seaSoundSource.loop = true;
			seaSoundSource.playOnAwake = false;

		}
				
		if(daySounds.Length > 0 && daySoundsSource != null)
		{
			origDayVolume = daySoundsSource.volume;
			
			daySoundsSource.loop = true;
			daySoundsSource.playOnAwake = false;
			
			daySoundsSource.clip = daySounds[Random.Range(0,daySounds.Length)];
		}


		if(nightSounds.Length > 0 && nightSoundsSource != null)
		{
			origNightVolume = nightSoundsSource.volume;

			nightSoundsSource.loop = true;
			nightSoundsSource.playOnAwake = false;

			nightSoundsSource.clip = nightSounds[Random.Range(0,nightSounds.Length)];
		}
	}
	
	//The start function shifts the day start and end times by half the mixing time
	public virtual void Start ()
	{
		// These lines shift the start and end of day earlier by half of mixTime, converted into
		// day fraction. For example, with dayInterval 1440, dayIntervalSecs is 60 and the shift is
		// (30/3600)*0.5*60/24, about 0.0104.
		float dayIntervalSecs = 24.0f * 3600.0f / LevelStatus.skySystem.dayInterval;
		dayStartTime = (0.25f) - (mixTime/3600.0f)*0.5f*dayIntervalSecs/24.0f;
		dayEndTime = (0.75f) - (mixTime/3600.0f)*0.5f*dayIntervalSecs/24.0f;

		// Volumes start at their end state, so the scene opens without a fade.
		SetupSounds();
	}

	public virtual void Update ()
	{
		// A stopped timescale pauses every ambient source. They resume through the Play calls
		// below once time runs again.
		if (Time.timeScale == 0)
		{
			if (cavesSoundSource != null)
				cavesSoundSource.Pause ();
			if (seaSoundSource != null)
				seaSoundSource.Pause ();
			if (daySoundsSource != null)
				daySoundsSource.Pause ();
			if (nightSoundsSource != null)
				nightSoundsSource.Pause ();
		}
		else
		{
			if(cavesSoundSource != null)
			{
				if(cavesSoundSource.isPlaying && (LevelStatus.skySystem.caves == false || 
				   LevelStatus.underwaterScript.belowWater))
					cavesSoundSource.Pause();
				else if(cavesSoundSource.isPlaying== false && LevelStatus.skySystem.caves == true && 
						LevelStatus.underwaterScript.belowWater == false)
					cavesSoundSource.Play();
			}

			if(seaSoundSource != null)
			{
				// The camera's x/z position is mapped into 0..1 across seaMapRectangle. Both axes
				// are flipped when sampling, and the pixel's grayscale becomes the sea loudness.
				Vector2 seaPlayerPos = Rect.PointToNormalized(seaMapRectangle, new Vector2(LevelStatus.currCamera.position.x, LevelStatus.currCamera.position.z));
				seaSoundVolume = seaSoundTexture.GetPixelBilinear(1-seaPlayerPos.x, 1-seaPlayerPos.y).grayscale;
				seaSoundSource.volume = origSeaVolume * seaSoundVolume;
				if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
					seaSoundSource.Pause ();
				else if(seaSoundSource.isPlaying == false)
					seaSoundSource.Play ();
			}				
			
			if(daySoundsSource != null)
			{
				newDayVolume = Mathf.SmoothDamp(newDayVolume, currDayVolume, ref dVelocity, mixTime);
				// Day sound is reduced by the local sea loudness. Where the texture is white (sea
				// 1), day and night sounds go silent.
				daySoundsSource.volume = newDayVolume * (1-seaSoundVolume);
				if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
					daySoundsSource.Pause ();
				else if(daySoundsSource.isPlaying == false)
					daySoundsSource.Play ();
			}			

			if(nightSoundsSource != null)
			{
				newNightVolume = Mathf.SmoothDamp(newNightVolume, currNightVolume, ref nVelocity, mixTime);
				nightSoundsSource.volume = newNightVolume * (1-seaSoundVolume);
				if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
					nightSoundsSource.Pause ();
				else if(nightSoundsSource.isPlaying == false)
					nightSoundsSource.Play ();
			}
				
			// A time inside (dayStartTime, dayEndTime) counts as day; anything else, including the
			// wrap past 1, counts as night.
			if(LevelStatus.skySystem.time > dayStartTime && LevelStatus.skySystem.time < dayEndTime)
			{				
				currNightVolume = 0;
				
				if(Time.time > mixDayTimer)
				{
					currDayVolume = origDayVolume;

					if(changed == true && daySoundsSource != null && daySounds.Length > 0)
						daySoundsSource.clip = daySounds[Random.Range(0,daySounds.Length)];
					
					changed = false;						
				}
				
				// Night stays pushed back by half of mixTime while it is day. Day waits the same
				// amount after night begins.
				mixNightTimer = Time.time + mixTime*0.5f;
			}
			else
			{
				currDayVolume = 0;
				
				if(Time.time > mixNightTimer)
				{
					currNightVolume = origNightVolume;

					// changed flips on each day/night switch, so each source gets one new random
					// clip per switch.
					if(changed == false && nightSoundsSource != null && nightSounds.Length > 0)
						nightSoundsSource.clip = nightSounds[Random.Range(0,nightSounds.Length)];
						
					changed = true;
					mixDayTimer = Time.time + mixTime*0.5f;
				}
			}
		}
	}
#endregion

#region Other Functions
	//This is called on Start and will either start day or night sounds
	public virtual void SetupSounds ()
	{
		if(LevelStatus.skySystem.time > dayStartTime && LevelStatus.skySystem.time < dayEndTime)
		{
			newDayVolume = origDayVolume;
			newNightVolume = 0;
			// Setting the timer to now lets Update raise the matching volume target on the first
			// frame.
			mixDayTimer = Time.time;
		}
		else
		{
			newDayVolume = 0;
			newNightVolume = origNightVolume;
			mixNightTimer = Time.time;
		}
	}

	//This function will be called by the rest of the scripts to change sound environment effects
	public virtual void SetInHouseEffect ()
	{
		// Without a player the last found zone is reused. If none was ever found, only otherSounds
		// is updated.
		if(LevelStatus.player != null)
			inHouseEffect = LevelStatus.player.camTransform.GetComponent<AudioReverbZone>();
			
		if(inHouseEffect != null)
		{
			// The zone is disabled before the preset changes and enabled again afterwards.
			inHouseEffect.enabled = false;
				
			// The order sets priority: underwater overrides caves, and caves override inside a
			// house.
			if(LevelStatus.underwaterScript.belowWater)
				inHouseEffect.reverbPreset = AudioReverbPreset.Underwater;
			else if(LevelStatus.skySystem.caves)
				inHouseEffect.reverbPreset = AudioReverbPreset.StoneCorridor;
			else if(inHouse)
				inHouseEffect.reverbPreset = AudioReverbPreset.Room;
			else
				inHouseEffect.reverbPreset = AudioReverbPreset.Off;
			
			inHouseEffect.enabled = true;
		}
			
		if(otherSounds != null)
			otherSounds.SetActive(!LevelStatus.skySystem.caves && !inHouse && !LevelStatus.underwaterScript.belowWater);
	}
#endregion
}
