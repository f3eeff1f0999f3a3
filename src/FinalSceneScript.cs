/*
 * Drives the final cutscene. A player entering the trigger starts Final1, which plays finalMusic,
 * slows time, frames the camera, equips weaponIndex and walks the player to movementPos. Update
 * then polls the music and calls CompleteQuest levelCompleteTime seconds before the clip ends,
 * handing the level over to endless play. DoFade is a screen fade that swaps in the after-fade
 * camera and level through Final2 while the screen is fully covered. The busy flag links these
 * steps: it blocks re-triggering and gates the polling, and it is set only when both an
 * AudioSource and finalMusic exist.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/ScenarioScripts/Final Scene Script")]
public class FinalSceneScript : MonoBehaviour
{
	public float 		finalTime 					= 0.4f;
	public float 		timeMult					= 0.5f;
	public float 		smoothTime					= 1.5f;
	public AudioClip	finalMusic;
	
	public string		finalText					= "The artifact was destroyed, and invasion will never happen.";
	public float		finalTextDelay				= 3.0f;

	public int 			weaponIndex					= 3;
	public Transform 	movementPos;

	public Transform	endlessPos;
	public bool 		endlessCaves;
	public bool 		endlessInHouse;
	public int			endlessAiZone				= 1;
	public string		endlessAddLevel 			= "Island_2";

	public GameObject 	playerCameraFrame;

	public Texture2D	fadeTexture;
	public Color		fadeColor 					= Color.white;	
	public float 		fadeTime 					= 1.0f;
	public float		fullyFadedTime 				= 2.0f;

	public AudioSource	shootoutSound;
	public GameObject	introObjs;

	public GameObject 	afterfadeObjs;
	public Transform	detachObjs;
	
	public string		afterfadeLevel				= "Island_2";
	public Transform 	afterfadeCamera;
	
	public string		cameraLoadsLevel 			= "Island_1";

	private bool		busy 						= false;
	/// <summary>
	/// Final1 overwrites this with the value from the level state machine; the 4 here only holds
	/// until then.
	/// </summary>
	private float		levelCompleteTime			= 4.0f;
	
	private AudioSource	au;
	
	public void Awake ()
	{
		au = GetComponent<AudioSource>();
		
		if (shootoutSound != null)
		{
			shootoutSound.playOnAwake 		= false;
			shootoutSound.loop 				= false;
		}
		
		// afterfadeCamera must be assigned; it stays hidden until Final2 switches to it.
		afterfadeCamera.gameObject.SetActive(false);
		if (playerCameraFrame != null) playerCameraFrame.SetActive(false);
	}
	
	public void OnTriggerEnter (Collider col)
	{
		if (col.GetComponent<Player>() == null) return;
		if (busy) return;
		
		Final1();
	}
	
	public void Update ()
	{
		if (busy)
		{
			// Runs the quest end this many seconds before the clip finishes, e.g. a 120 s clip
			// with 4 s gives 116 s; CompleteQuest clears busy, so this fires once.
			if (au.time >= au.clip.length - levelCompleteTime) CompleteQuest();
		}
	}
	
	public void Final1 ()
	{
		levelCompleteTime 						= LevelStatus.player.levelStateMachine.levelCompleteTime;
		if (au != null && finalMusic != null)
		{
			au.loop 							= false;
			au.clip 							= finalMusic;
			au.Play();
			busy								= true;
		}
		
		LevelStatus.player.timeScaler.timeMultiplier 	= timeMult;
		LevelStatus.player.timeScaler.smoothTime 		= smoothTime;
		
		if (playerCameraFrame != null)
		{
			LevelStatus.introIsPlaying 			= true;
			LevelStatus.pauseMenu.HideGUI(true);
			
			playerCameraFrame.SetActive(true);
			
			// The direction is flattened so the rotation holds only yaw; its x Euler angle is then
			// 0, and inputY receives that 0.
			Vector3 targetDir 					= movementPos.position - this.transform.position;
			targetDir.y							= 0;
			Quaternion dirRotation 				= Quaternion.LookRotation(targetDir);
			
			LevelStatus.player.tpsAnim.desuredX = dirRotation.eulerAngles.y;
			LevelStatus.player.tpsAnim.inputX 	= dirRotation.eulerAngles.y;
			LevelStatus.player.tpsAnim.inputY 	= dirRotation.eulerAngles.x;
		}
		
		LevelStatus.player.currentWeapon 		= LevelStatus.player.FindPrimary(weaponIndex);
			
		LevelStatus.player.BroadcastMessage("SelectCurrentWeapon", weaponIndex);
		
		LevelStatus.player.tpsCam.startThirdPerson 	= false;
		LevelStatus.player.tpsCam.switchViews 	= false;
		
		TPSCamera.downSight						= false;	
		LevelStatus.player.tpsAnim.aim 			= false;
		
		StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(movementPos.position, 1.0f));
		
		LevelStatus.skySystem.SetTime(finalTime);
	}
	
	public void Final2 ()
	{
		LevelStatus.player.HidePlayer(true);
		LevelStatus.player.playerTransform.root.position 	= endlessPos.position;
		
		// Only yaw is taken from endlessPos; the root keeps its current pitch and roll.
		float setRotY 							= endlessPos.rotation.eulerAngles.y;
		Quaternion currentRotation 				= LevelStatus.player.playerTransform.root.rotation;
		
		Vector3 desuredVector 					= currentRotation.eulerAngles;
		desuredVector.y 						= setRotY;
		currentRotation.eulerAngles				= desuredVector;
		LevelStatus.player.playerTransform.root.rotation 	= currentRotation;
		
		if (playerCameraFrame != null) playerCameraFrame.SetActive(false);
		
		// Restores normal time speed after the slow motion set in Final1.
		LevelStatus.player.timeScaler.timeMultiplier 		= 1.0f;
		LevelStatus.player.timeScaler.smoothTime 			= 0.5f;
		
		SetTime();
		
		StartCoroutine(LevelStatus.player.levelStateMachine.LoadAdditionalLevel(afterfadeLevel));
		
		afterfadeObjs.SetActive(true);			
		LevelStatus.player.levelStateMachine.ChangeCamera(afterfadeCamera);
		LevelStatus.pauseMenu.HideGUI(true);
	}
	
	public IEnumerator DoFade ()
	{
		if (playerCameraFrame == null)
		{
			LevelStatus.radar.gameObject.SetActive(false);
			LevelStatus.introIsPlaying 				= true;
		}
		
		if (fadeTexture == null)
		{
			fadeTexture = new Texture2D(1, 1);
			fadeTexture.SetPixel(0, 0, fadeColor);
			fadeTexture.Apply();
		}

		GameObject fade 							= new GameObject("Fade");
		GUITexture gui 								= fade.AddComponent<GUITexture>();

		// The large z orders this GUI element above others drawn at lower depth.
		fade.transform.position 					= new Vector3(0.5f, 0.5f, 1000);
		gui.texture 								= fadeTexture;
		
		Color guiColor 								= gui.color;
		guiColor.a 									= 0;
		gui.color 									= guiColor;

		float time									= 0;
		while (time < fadeTime)
		{
			time									+= Time.deltaTime;

			guiColor 								= gui.color;
			// Alpha rises linearly with elapsed time, e.g. fadeTime 1 and time 0.25 give 0.25;
			// after the loop it is forced to exactly 1.
			guiColor.a 								= Mathf.InverseLerp(0.0f, fadeTime, time);
			gui.color 								= guiColor;
			yield return null;
		}
		
		guiColor 									= gui.color;
		guiColor.a									= 1;
		gui.color 									= guiColor;
		yield return null;
		
		// Scene changes happen only while the screen is fully covered: the intro objects go off
		// here, and Final2 runs after fullyFadedTime.
		introObjs.SetActive(false);
		
		if (shootoutSound != null) shootoutSound.Play();
		
		time										= 0;
		while (time < fullyFadedTime)
		{
			time									+= Time.deltaTime;
			yield return null;
		}
		
		Final2();
		
		time										= 0;
		while (time < fadeTime)
		{
			time									+= Time.deltaTime;
	
			guiColor 								= gui.color;
			// The reversed bounds make alpha fall from 1 to 0, that is 1 - time / fadeTime.
			guiColor.a 								= Mathf.InverseLerp(fadeTime, 0.0f, time);
			gui.color 								= guiColor;
			yield return null;
		}
		
		guiColor 									= gui.color;
		guiColor.a									= 0;
		gui.color 									= guiColor;
		yield return null;
		
		Destroy(fade);
		// The texture is destroyed whether it was built above or assigned in the inspector.
		Destroy(fadeTexture);
	}
	
	/// <summary>
	/// SetTime and Action set caves and inHouse to opposite values, and both reapply the in-house
	/// sound effect; no method in this class calls them, LoadLevel or InfoText.
	/// </summary>
	public void SetTime ()
	{
		LevelStatus.skySystem.SetTime(finalTime);
		
		LevelStatus.skySystem.caves 				= false;
		LevelStatus.skySystem.soundsScript.inHouse 	= false;
		LevelStatus.skySystem.soundsScript.SetInHouseEffect();
	}
	
	public void Action ()
	{
		LevelStatus.skySystem.caves 				= true;
		LevelStatus.skySystem.soundsScript.inHouse 	= true;
		LevelStatus.skySystem.soundsScript.SetInHouseEffect();
	}
	
	public void LoadLevel ()
	{
		StartCoroutine(LevelStatus.player.levelStateMachine.LoadAdditionalLevel(cameraLoadsLevel));
	}
	
	public IEnumerator InfoText ()
	{
		yield return new WaitForSeconds(finalTextDelay);
		LevelStatus.player.InfoText(finalText);
	}
	
	public void CompleteQuest ()
	{
		busy 										= false;
		
		// Unparents this object, detachObjs and the camera's grandparent, so they keep their world
		// placement without their current parents.
		this.transform.parent 						= null;
		detachObjs.parent							= null;
		afterfadeCamera.parent.parent				= null;
		
		// These fields set up the state for endless play before QuestCompleted runs.
		LevelStatus.aiZone 							= endlessAiZone;
		LevelStatus.skySystem.caves					= endlessCaves;
		LevelStatus.skySystem.soundsScript.inHouse	= endlessInHouse;
		
		GameStatus.addLevel							= endlessAddLevel;
		
		LevelStatus.introIsPlaying					= false;
		
		StartCoroutine(LevelStatus.gameStatus.QuestCompleted());
	}
}
