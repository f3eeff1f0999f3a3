/*
 * Crossfades a fight music source and a background music source as LevelStatus.fight flips. Start
 * records each source's inspector volume as its full level, silences the source and picks a first
 * clip. Update eases each volume toward a target with SmoothDamp and, once a mixInterval timer
 * lapses, raises the active side's target and starts that side playing. A shared changed flag
 * makes each side draw a new clip once per switch, taken from the alternate arrays while the
 * player is the alternate form.
 */
using UnityEngine;

//Plays background music, with two distinct tracks to handle different situations

[AddComponentMenu("Shooter Engine/Audio/Background Music")]
public class BackgroundMusic : MonoBehaviour
{
	public AudioClip[]	fightMusic;			//Music for fight situations
	public AudioClip[]	alternateFightMusic;//Alternate version for when the player is using a special alternate form
	public AudioSource	fightMusicSource;	//AudioSource used for playing fight Music

	public AudioClip[]	backMusic;			//Music for background situations
	public AudioClip[]	alternateBackMusic;	//Alternate version for when the player is using a special alternate form
	public AudioSource	backMusicSource;	//AudioSource used for playing background Music
	
	public float	mixTime = 2.0f;			//Time in which both music will be mixed, in seconds
	public float	mixInterval = 1.0f;		//Time in which there is no music mixing, in seconds

	[HideInInspector] public bool	pause;	//A toggle used by this and some other scripts (usually events) when needed
	
	/// <summary>
	/// False after a fight pass and true after a background pass; each branch redraws its clip only
	/// when it finds the value left by the other branch, so a clip is picked once per switch rather
	/// than every frame.
	/// </summary>
	private bool	changed;

	/// <summary>
	/// Full volumes read from the sources in Start; targets are these times GameStatus.musicVolume,
	/// so a source set to 0.6 with a music volume of 0.5 aims for 0.3.
	/// </summary>
	private float	origFightVolume = 1.0f;
	private float	origBackVolume	= 1.0f;
	private float	currFightVolume;
	private float	currBackVolume;
	private float	fVelocity;
	private float	bVelocity;
		
	/// <summary>
	/// Time.time before which the fight or background target may not rise; starting at -1 lets
	/// whichever branch runs first act at once.
	/// </summary>
	private float	mixFightTimer = -1;
	private float	mixBackTimer = -1;

#region Main Functions

	public virtual void Start ()
	{
		if(fightMusicSource == null && backMusicSource == null)
		{
			Debug.Log("No AudioSource was assigned for BackgroundMusic script!");
			enabled = false;
			return;
		}

		//Fight Sound
		if(fightMusicSource != null)
		{
			origFightVolume = fightMusicSource.volume;
			// Starting silent lets Update fade the source in instead of jumping to full volume.
			fightMusicSource.volume = 0;
			
			fightMusicSource.loop = true;
			if(fightMusic.Length > 0)
				fightMusicSource.clip = fightMusic[Random.Range(0,fightMusic.Length)];
			
			fightMusicSource.playOnAwake = false;
		}

		//Background Sound
		if(backMusicSource != null)
		{
			origBackVolume = backMusicSource.volume;
			backMusicSource.volume = 0;
			
			backMusicSource.loop = true;
			if(backMusic.Length > 0)
				backMusicSource.clip = backMusic[Random.Range(0,backMusic.Length)];
			
			backMusicSource.playOnAwake = false;
		}
	}

	public virtual void Update ()
	{
		// Any of these conditions silences and pauses both sources; zeroing the volume makes
		// playback fade back in from silence once the conditions clear.
		if (pause || Time.timeScale <= 0.5f || LevelStatus.introIsPlaying || GameStatus.musicVolume == 0)
		{
			if (fightMusicSource != null && fightMusicSource.isPlaying)
			{
				fightMusicSource.volume = 0;
				fightMusicSource.Pause();
			}
			
			if (backMusicSource != null && backMusicSource.isPlaying)
			{
				backMusicSource.volume = 0;
				backMusicSource.Pause();
			}
		}
		else
		{
			// Volumes ease toward the targets set on the previous frame and take roughly mixTime
			// seconds to get there; the targets are updated below.
			if (fightMusicSource != null)
				fightMusicSource.volume = Mathf.SmoothDamp(fightMusicSource.volume, currFightVolume, ref fVelocity, mixTime);

			if (backMusicSource != null)
				backMusicSource.volume = Mathf.SmoothDamp(backMusicSource.volume, currBackVolume, ref bVelocity, mixTime);
				
			if (LevelStatus.fight)
			{
				currBackVolume = 0;
				
				if(Time.time > mixFightTimer)
				{
					currFightVolume = origFightVolume * GameStatus.musicVolume;
					
					if(fightMusic.Length > 0 && fightMusicSource != null)
					{
						if(changed == true)
							fightMusicSource.clip = (alternateFightMusic.Length > 0 && LevelStatus.player != null && LevelStatus.player == LevelStatus.player.levelStateMachine.alternatePlayer)
							 ? alternateFightMusic[Random.Range(0,alternateFightMusic.Length)] : fightMusic[Random.Range(0,fightMusic.Length)];
						
						if(fightMusicSource.isPlaying == false)
							fightMusicSource.Play();
					}
					
					changed = false;						
				}
				
				// Pushed one mixInterval ahead on every fight frame, so background music waits
				// that long after the fight ends; with mixInterval 1 and the fight ending at 10 s,
				// the background target rises only after 11 s.
				mixBackTimer = Time.time + mixInterval;
			}
			else
			{
				currFightVolume = 0;
				
				if(Time.time > mixBackTimer)
				{
					currBackVolume = origBackVolume * GameStatus.musicVolume;
					
					if(backMusic.Length > 0 && backMusicSource != null)
					{
						if(changed == false)
							backMusicSource.clip = (alternateBackMusic.Length > 0 && LevelStatus.player != null && LevelStatus.player == LevelStatus.player.levelStateMachine.alternatePlayer)
							 ? alternateBackMusic[Random.Range(0,alternateBackMusic.Length)] : backMusic[Random.Range(0,backMusic.Length)];
							 
						if(backMusicSource.isPlaying == false)
							backMusicSource.Play();
					}
					
					changed = true;
					// Set only once the background side has actually taken over, so a fight that
					// starts right after still waits mixInterval before its music rises.
					mixFightTimer = Time.time + mixInterval;
				}
			}
		}
	}

#endregion

#region Other Functions

	/// <summary>
	/// Redraws a clip for each source from the normal or alternate arrays according to the player's
	/// current form, without touching volume or playback.
	/// </summary>
	public virtual void	ResetMusic ()
	{
		if(fightMusic.Length > 0 && fightMusicSource != null)
			fightMusicSource.clip = (alternateFightMusic.Length > 0 && LevelStatus.player != null && LevelStatus.player == LevelStatus.player.levelStateMachine.alternatePlayer)
			 ? alternateFightMusic[Random.Range(0,alternateFightMusic.Length)] : fightMusic[Random.Range(0,fightMusic.Length)];
					
		if(backMusic.Length > 0 && backMusicSource != null)
			backMusicSource.clip = (alternateBackMusic.Length > 0 && LevelStatus.player != null && LevelStatus.player == LevelStatus.player.levelStateMachine.alternatePlayer)
			 ? alternateBackMusic[Random.Range(0,alternateBackMusic.Length)] : backMusic[Random.Range(0,backMusic.Length)];
	}
	
#endregion

}
