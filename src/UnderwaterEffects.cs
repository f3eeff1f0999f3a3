/*
 * Switches the scene between above-water and underwater presentation whenever the tracked camera
 * crosses waterLevel. Start takes the camera from LevelStatus.currCamera, caches its AudioSource
 * and every child Camera (inactive ones included), and saves the scene fog as the above-water
 * setting. Update does work only on a crossing, where it swaps fog, the looping ambient clip,
 * aAudioObject, the two surface renderers and the named camera effects. SwitchCamera retargets
 * those caches, and WaterInteractions keeps waterLevel current while it tracks the player.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Underwater Effects")]
public class UnderwaterEffects : MonoBehaviour{

	public float waterLevel = 0.0f;
	/// <summary>
	/// Component type names looked up on each cached camera. They are disabled above water and set
	/// to GameStatus.enableEffects below it.
	/// </summary>
	public string[] underwaterEffects = new string[2] {"BlurEffect","TwirlEffect"};
	
	 public Renderer underwaterSurface = null;
	
	public AudioClip uAudio = null;
	
	// underwater fog settings
	public Color uColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	public float uDensity = 0.05f;
	
	/// <summary>
	/// Type names handled the opposite way: forced off below water and set to
	/// GameStatus.enableEffects above it.
	/// </summary>
	public string[] disableEffects;
	
	//Above water settings
	public  Renderer waterSurface = null;
	
	public AudioClip aAudio = null;
	
	public GameObject aAudioObject = null;
	
	[HideInInspector]
	public bool belowWater = true;
	
	//above water fog settings
	private  Color aColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private  float aDensity = 0.008f;
	private  FogMode aMode;

	private  Transform currCamera;
	private  AudioSource currAudio;

	private MonoBehaviour uEffect = null;
	private MonoBehaviour dEffect = null;
	private Camera[]  cams = null;
	public void Start () {
		currCamera = LevelStatus.currCamera;
		currAudio =  currCamera.GetComponent<AudioSource>();
	
		cams = currCamera.GetComponentsInChildren<Camera>( true );

		// setup fog settings
		aDensity = RenderSettings.fogDensity;
		aColor = RenderSettings.fogColor;
		aMode = RenderSettings.fogMode;
	}
	
	public void Update ()  {	

		// Work happens only when the camera crosses the surface. Both comparisons are strict, so a
		// camera exactly at waterLevel keeps the current state.
		if( belowWater == true ){
			
			if(  currCamera.position.y > waterLevel ){
					
				belowWater = false;

			
				// With no clip for this side the source is stopped rather than left playing the
				// other side's loop.
				if( currAudio != null && aAudio != null ){
					currAudio.clip = aAudio;
					currAudio.loop = true;
					currAudio.Play();
				}else
				if( currAudio != null ){
					currAudio.Stop();	
				}
				 
				
				if(   aAudioObject !=  null ){
					aAudioObject.SetActive( true );
				}
				
				RenderSettings.fogMode = aMode;
				RenderSettings.fogDensity = aDensity;	
				RenderSettings.fogColor = ( LevelStatus.skySystem == null ) ? aColor : LevelStatus.skySystem.currentFogColor;
				
				if( LevelStatus.skySystem != null ) LevelStatus.skySystem.soundsScript.SetInHouseEffect();
				
				// enable/disable
				foreach( Camera cam in  cams ){
				
				
					if( underwaterEffects.Length > 0 )
					foreach( string uEffectName in underwaterEffects ){
						uEffect = cam.GetComponent(uEffectName) as MonoBehaviour;
						if( uEffect != null ) uEffect.enabled = false;
					}
					
					if( disableEffects.Length > 0 )
					foreach( string dEffectName in disableEffects ){
						dEffect = cam.GetComponent(dEffectName) as MonoBehaviour;
						if( dEffect != null ) dEffect.enabled = GameStatus.enableEffects;
					}
						
				}
				
				if( waterSurface != null && underwaterSurface != null ){
					waterSurface.enabled = true;
					underwaterSurface.enabled = false;
				}

												
				// Ends this frame's work right after the upward transition, so the downward check
				// runs from the next frame on.
				return;
			}
			
				
		}//belowWater
		
		if( belowWater == false ){
			
			if( currCamera.position.y < waterLevel ){
				
				belowWater = true;
				
				
				
				if( currAudio != null && uAudio != null ){
					currAudio.clip = uAudio;
					currAudio.loop = true;
					currAudio.Play();
				}else
				if( currAudio != null ){
					currAudio.Stop();
				}
				
				if(   aAudioObject !=  null ){
					aAudioObject.SetActive( false );
				}
			
				RenderSettings.fogMode = FogMode.ExponentialSquared;
				RenderSettings.fogDensity = uDensity;			
				// Color multiply is per channel: ambient (0.5, 0.5, 0.5, 1) times uColor (0.2,
				// 0.4, 0.6, 1) gives fog (0.1, 0.2, 0.3, 1).
				RenderSettings.fogColor = ( LevelStatus.skySystem == null ) ? uColor : LevelStatus.skySystem.currentAmbientLight * uColor;
				
				if( LevelStatus.skySystem != null ) LevelStatus.skySystem.soundsScript.SetInHouseEffect();
				
				// enable/disable
				foreach( Camera cam in  cams ){
				
					
					if( underwaterEffects.Length > 0 )
					foreach( string uEffectName in underwaterEffects ){
						uEffect = cam.GetComponent(uEffectName) as MonoBehaviour;
						if( uEffect != null ) uEffect.enabled =  GameStatus.enableEffects;
					}
					
					
					if( disableEffects.Length > 0 )
					foreach( string dEffectName in disableEffects ){
						dEffect = cam.GetComponent(dEffectName) as MonoBehaviour;
						if( dEffect != null ) dEffect.enabled = false;
					}
					
				}
				
				
				if( waterSurface != null && underwaterSurface != null ){
					waterSurface.enabled = false;
					underwaterSurface.enabled = true;
				}
				
			}

		}//!belowWater
	
		
	}
	
	public void SwitchCamera( Transform  newCamera ){
		
		// Stops the old camera's source first, because only the new camera's AudioSource is
		// tracked afterwards.
		if( currAudio != null ) currAudio.Stop();
		
		currCamera = newCamera;
		currAudio =  newCamera.GetComponent<AudioSource>();
		
		cams = newCamera.GetComponentsInChildren<Camera>( true );
		
		// Set to the opposite of the camera's actual side: above water it becomes true, below it
		// becomes false, so the next Update takes the matching transition branch and reapplies
		// fog, audio and effects to the new cameras.
		belowWater =(  waterLevel  <  currCamera.position.y );
		
	}

}
