/*
 * Drives the on-screen HUD buttons. At Start it saves each Joystick button's current GUITexture
 * texture and its touchedTexture. Every frame after that, Update picks which of the two each
 * button shows, from player, camera and pause-menu state. It also shows or hides buttons depending
 * on whether a weapon is held, whether on-screen controls are on, and the shared switched flag
 * that chooses between the weapon panel and the inventory panel. Awake registers the instance in
 * LevelStatus.buttonController. The remaining public methods are button handlers that forward to
 * player components, and SetNewTask is a coroutine that updates the level-task button and
 * GameStatus.currLevelTask.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Button Controller")]
public class ButtonController : MonoBehaviour
{
	public Joystick 			levelTaskButton;
	/// <summary>
	/// Played once through the player's AudioSource when SetNewTask receives a new, non-empty,
	/// unread task.
	/// </summary>
	public AudioClip			levelTaskSound;
	public Joystick				ingameMenuButton;
	public Joystick 			pauseMenuButton;
	public Joystick 			walkRunButton;
	public Joystick 			crouchButton;
	public Joystick 			jumpButton;
	public Joystick 			fpsTpsViewButton;
	public Joystick 			aimButton;
	public Joystick 			fireButton;
	/// <summary>
	/// Optional fire-button texture shown while aiming but not shooting and while TPSAnimation.busy
	/// is false; when it is null, fireGUI is used instead.
	/// </summary>
	public Texture				fireButtonAimed;
	public Joystick 			downSightButton;
	public Joystick 			primSecModeButton;
	public Joystick 			previousWeaponButton;
	public Joystick 			nextWeaponButton;
	public Joystick 			flashLightButton;
	public Joystick 			previousInventoryButton;
	public Joystick 			nextInventoryButton;
	public Joystick 			weaponInventoryButton;
	
	// private
	Texture				levelTaskGUI;
	/// <summary>
	/// Each *GUI field keeps the texture the button's GUITexture had at Start, and each *Tex field
	/// keeps the button's original touchedTexture; Update shows the Tex one while the matching
	/// state is on. The *Obj fields cache the GameObjects of buttons that Update shows or hides.
	/// </summary>
	Texture				levelTaskTex;
	Texture				ingameMenuGUI;
	Texture				ingameMenuTex;
	GameObject			pauseMenuObj;
	Texture				pauseMenuGUI;
	Texture				pauseMenuTex;
	Texture				walkRunGUI;
	Texture				walkRunTex;
	GameObject			crouchObj;
	Texture				crouchGUI;
	Texture				crouchTex;
	Texture				fpsTpsViewGUI;
	Texture				fpsTpsViewTex;
	Texture				aimGUI;
	Texture				aimTex;
	GameObject			fireObj;
	Texture				fireGUI;
	Texture				fireTex;
	GameObject			flashLightObj;
	Texture				flashLightGUI;
	Texture				flashLightTex;
	GameObject			downSightObj;
	Texture				downSightGUI;
	Texture				downSightTex;
	GameObject			primSecModeObj;
	Texture				primSecModeGUI;
	Texture				primSecModeTex;
	GameObject			previousWeaponObj;
	GameObject			nextWeaponObj;
	GameObject			previousInventoryObj;
	GameObject			nextInventoryObj;	
	/// <summary>
	/// Used the other way round from the other pairs: SwitchWeaponInventory shows weaponInvGUI
	/// while switched is true and weaponInvTex while it is false.
	/// </summary>
	Texture				weaponInvGUI;
	Texture				weaponInvTex;
	/// <summary>
	/// True while the weapon panel is shown, false while the inventory panel is shown; it also
	/// gates which cycle and flashlight buttons are visible.
	/// </summary>
	bool				switched;
	/// <summary>
	/// Latch so that a held axis toggles the panels only once; it is released only when the axis
	/// reads exactly 0.
	/// </summary>
	bool joystickAxe6;
		
	public virtual void Awake()
	{
		// Done in Awake so the reference is set before the Start methods of other scene objects
		// run.
		LevelStatus.buttonController = this;
	}
	
	/// <summary>
	/// Blocks for unassigned buttons are skipped, but an assigned button is assumed to carry a
	/// GUITexture component.
	/// </summary>
	public virtual void Start() 
	{
		// Find textures
		if(levelTaskButton != null)
		{
			levelTaskGUI = levelTaskButton.GetComponent<GUITexture>().texture;
			levelTaskTex = levelTaskButton.touchedTexture;
			// The saved touchedTexture is cleared on the Joystick, leaving the choice of texture
			// to Update from now on.
			levelTaskButton.touchedTexture = null;			
		}
		
		if(ingameMenuButton != null)
		{
			ingameMenuGUI = ingameMenuButton.GetComponent<GUITexture>().texture;
			ingameMenuTex = ingameMenuButton.touchedTexture;
			ingameMenuButton.touchedTexture = null;			
		}
		
		if(pauseMenuButton != null)
		{
			pauseMenuObj = pauseMenuButton.gameObject;
			pauseMenuGUI = pauseMenuButton.GetComponent<GUITexture>().texture;
			pauseMenuTex = pauseMenuButton.touchedTexture;
			pauseMenuButton.touchedTexture = null;
		}
		
		if(walkRunButton != null)
		{
			walkRunGUI = walkRunButton.GetComponent<GUITexture>().texture;
			walkRunTex = walkRunButton.touchedTexture;
			walkRunButton.touchedTexture = null;
		}
		
		if(crouchButton != null)
		{
			crouchObj = crouchButton.gameObject;
			crouchGUI = crouchButton.GetComponent<GUITexture>().texture;
			crouchTex = crouchButton.touchedTexture;
			crouchButton.touchedTexture = null;
		}
		
		if(fpsTpsViewButton != null)
		{
			fpsTpsViewGUI = fpsTpsViewButton.GetComponent<GUITexture>().texture;
			fpsTpsViewTex = fpsTpsViewButton.touchedTexture;
			fpsTpsViewButton.touchedTexture = null;
		}
		
		if(aimButton != null)
		{
			aimGUI = aimButton.GetComponent<GUITexture>().texture;
			aimTex = aimButton.touchedTexture;
			aimButton.touchedTexture = null;
		}
		
		if(fireButton != null)
		{
			fireObj = fireButton.gameObject;
			fireGUI = fireButton.GetComponent<GUITexture>().texture;
			fireTex = fireButton.touchedTexture;
			fireButton.touchedTexture = null;
		}
		
		if(flashLightButton != null)
		{
			flashLightObj = flashLightButton.gameObject;
			flashLightGUI = flashLightButton.GetComponent<GUITexture>().texture;
			flashLightTex = flashLightButton.touchedTexture;
			flashLightButton.touchedTexture = null;
		}
		
		if(downSightButton != null)
		{
			downSightObj = downSightButton.gameObject;
			downSightGUI = downSightButton.GetComponent<GUITexture>().texture;
			downSightTex = downSightButton.touchedTexture;
			downSightButton.touchedTexture = null;
		}
		
		if(primSecModeButton != null)
		{
			primSecModeObj = primSecModeButton.gameObject;
			primSecModeGUI = primSecModeButton.GetComponent<GUITexture>().texture;
			primSecModeTex = primSecModeButton.touchedTexture;
			primSecModeButton.touchedTexture = null;
		}
		
		// The weapon and inventory cycle buttons keep no textures; only their GameObjects are
		// cached, so they can be shown or hidden.
		if(previousWeaponButton != null)
			previousWeaponObj = previousWeaponButton.gameObject;
		
		if(nextWeaponButton != null)
			nextWeaponObj = nextWeaponButton.gameObject;
	
		if(previousInventoryButton != null)
			previousInventoryObj = previousInventoryButton.gameObject;
		
		if(nextInventoryButton != null)
			nextInventoryObj = nextInventoryButton.gameObject;
		
		if(weaponInventoryButton != null)
		{
			weaponInvGUI = weaponInventoryButton.GetComponent<GUITexture>().texture;
			weaponInvTex = weaponInventoryButton.touchedTexture;
			weaponInventoryButton.touchedTexture = null;
		}
		
		// Setting the flag to false and then toggling it leaves switched true, so the level starts
		// with the weapon panel visible.
		switched = false;
		
		SwitchWeaponInventory();
	}

	public virtual void Update()
	{
		// A reading below -0.5 toggles the panels once and sets the latch. For example, -0.8
		// toggles; a later -0.3 neither toggles nor releases the latch; only 0 allows the next
		// toggle.
		if (!joystickAxe6)
		{ if (!(Input.GetAxis("JoystickAxe6") >= -0.5f))
		{
			joystickAxe6 = true;		
			SwitchWeaponInventory();	
		}}
		else
		{ if (joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0)
		{
			joystickAxe6 = false;	
		}}
		
		
    	if(Input.GetButtonDown("ShowTask"))
			LevelStatus.pauseMenu.ShowTask();
		
		if(Input.GetButtonDown("ShowInventory"))
			SwitchWeaponInventory();	
		
		// From here on, LevelStatus.pauseMenu and LevelStatus.player must be set, since their
		// members are read without checks.
		if(ingameMenuButton != null)
			ingameMenuButton.gui.texture = LevelStatus.pauseMenu.ingameMenu ? ingameMenuTex : ingameMenuGUI;
		
		// The pause button needs on-screen controls on, and also either a visible GUI or a dead
		// player with no lives left whose game-over screen has not yet appeared.
		if(pauseMenuButton != null)
			pauseMenuObj.SetActive((!LevelStatus.pauseMenu.hideGUI || (LevelStatus.player.isDead && LevelStatus.player.playerHealth.lives<=0 && !LevelStatus.pauseMenu.gameOver)) && GameStatus.onScreenControls);
		
		// Run, crouch and aim state come from fpsAnim when it exists and from tpsAnim otherwise.
		if(walkRunButton != null)
			walkRunButton.gui.texture = ((LevelStatus.player.fpsAnim != null ? LevelStatus.player.fpsAnim.run : LevelStatus.player.tpsAnim.run)) ? walkRunTex : walkRunGUI;
		
		if(crouchButton != null)
			crouchButton.gui.texture = ((LevelStatus.player.fpsAnim != null ? LevelStatus.player.fpsAnim.crouch : LevelStatus.player.tpsAnim.crouch)) ? crouchTex : crouchGUI;
		
		if(fpsTpsViewButton != null && LevelStatus.player.tpsCam != null)
			fpsTpsViewButton.gui.texture = LevelStatus.player.tpsCam.startThirdPerson ? fpsTpsViewTex : fpsTpsViewGUI;
		
		if(aimButton != null)
			aimButton.gui.texture = ((LevelStatus.player.fpsAnim != null ? LevelStatus.player.fpsAnim.aim : LevelStatus.player.tpsAnim.aim)) ? aimTex : aimGUI;
		
		// The fire button exists only while the current slot holds a weapon. Its texture is chosen
		// in this order: shooting gives fireTex, then aiming with fireButtonAimed set gives that
		// texture, and otherwise fireGUI.
		if(fireButton != null && GameStatus.onScreenControls)
		{
			fireObj.SetActive(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null);
			if(fireObj.activeSelf)
				fireButton.gui.texture = (LevelStatus.player.tpsAnim.shoot) ? fireTex : ((fireButtonAimed != null && LevelStatus.player.tpsAnim.aim && !TPSAnimation.busy) ? fireButtonAimed : fireGUI);
		}
		
		if(flashLightButton != null)
		{
			// The flashlight button appears only on the weapon panel with a weapon that has a
			// flashlight, and it lights up while that flashlight is enabled.
			flashLightObj.SetActive(switched && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.flashlight != null);
			if(flashLightObj.activeSelf)
				flashLightButton.gui.texture = ((LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.flashlight.enabled)) ? flashLightTex : flashLightGUI;
		}
		
		if(downSightButton != null)
		{
			downSightObj.SetActive(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null);
			if(downSightObj.activeSelf)
				downSightButton.gui.texture = ((LevelStatus.player.fpsCam != null ? FPSCamera.downSight : TPSCamera.downSight)) ? downSightTex : downSightGUI;
		}
		
		if(primSecModeButton != null)
		{
			primSecModeObj.SetActive(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null);
			if(primSecModeObj.activeSelf)
				primSecModeButton.gui.texture = (LevelStatus.player.primary) ? primSecModeTex : primSecModeGUI;
		}
		
		// The weapon cycle buttons show only on the weapon panel, and the inventory cycle buttons
		// only on the inventory panel when the current inventory slot's amount is above 0.
		if(previousWeaponButton != null)
			previousWeaponObj.SetActive(switched && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null);
		
		if(nextWeaponButton != null)
			nextWeaponObj.SetActive(switched && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null);
		
		if(previousInventoryButton != null)
			previousInventoryObj.SetActive(!switched && LevelStatus.player.inventory[LevelStatus.player.currentInventory].amount > 0);
		
		if(nextInventoryButton != null)
			nextInventoryObj.SetActive(!switched && LevelStatus.player.inventory[LevelStatus.player.currentInventory].amount > 0);
	}
	
	public virtual void ShowTaskButton(bool show)
	{
		if(levelTaskButton != null)
			levelTaskButton.gameObject.SetActive(show);
	}
	
	/// <summary>
	/// Starts SetNewTask as an unread task with a 2-second delay.
	/// </summary>
	public virtual void SetNewTaskDelayed(string newTask)
	{
		StartCoroutine(SetNewTask(newTask, true, 2f));
	}
	
	/// <summary>
	/// When the task differs, the coroutine waits delay seconds if the task is unread. It then
	/// stops with nothing recorded if fewer than delay seconds have passed since the level loaded.
	/// For example, notread false, delay 2, called 1 second after load: yield break, and
	/// currLevelTask is unchanged.
	/// </summary>
	public virtual IEnumerator SetNewTask(string newTask, bool notread, float delay)
    {	
		if(GameStatus.currLevelTask != newTask)
		{	
			if(notread)
				yield return new WaitForSeconds(delay);
        	
			if(Time.timeSinceLevelLoad < delay)
				yield break;
		
			if(levelTaskButton != null)
        		levelTaskButton.gameObject.SetActive(newTask != string.Empty);
        	
        	if(levelTaskSound != null)
			{
				// The sound needs an AudioSource on the player object.
				if(notread && newTask != string.Empty)
					LevelStatus.player.GetComponent<AudioSource>().PlayOneShot(levelTaskSound);
			}        	
		}
        
		if(levelTaskButton != null)
		{
	        // GameStatus.currLevelTask still holds the old task here, because it is assigned only
	        // at the end. The texture is set for a changed task or for one passed as read:
	        // levelTaskTex when unread, levelTaskGUI when read.
	        if(GameStatus.currLevelTask != newTask || !notread)
	        {
	        	// Yielding a plain value resumes on the next frame, giving the GUITexture one
	        	// frame to appear before the check below.
	        	if(levelTaskButton.gui == null)
	           		yield return levelTaskButton.gui != null;
			
	        	if(levelTaskButton.gui)
	        		levelTaskButton.gui.texture = notread ? levelTaskTex : levelTaskGUI;
	        }
		}
		
		// Reached even when the task is unchanged, but not after the yield break above.
		GameStatus.currLevelTask = newTask;
    }
	
	/// <summary>
	/// Each call flips switched. The weapon HUD elements follow the new value and the inventory
	/// elements its opposite, and any element left null is skipped.
	/// </summary>
	public virtual void SwitchWeaponInventory()
	{
		switched = !switched;
    	
		if(LevelStatus.player.playerGUI.weaponGUI != null)
			LevelStatus.player.playerGUI.weaponGUI.gameObject.SetActive(switched);
        if(LevelStatus.player.playerGUI.burstModeGUI != null)
    		LevelStatus.player.playerGUI.burstModeGUI.gameObject.SetActive(switched);
        if(LevelStatus.player.playerGUI.bulletsLeftGUI != null)
        	LevelStatus.player.playerGUI.bulletsLeftGUI.gameObject.SetActive(switched);
        if(LevelStatus.player.playerGUI.clipsGUI != null)
        	LevelStatus.player.playerGUI.clipsGUI.gameObject.SetActive(switched);
		
		if(LevelStatus.player.playerGUI.inventoryGUI != null)
        	LevelStatus.player.playerGUI.inventoryGUI.gameObject.SetActive(!switched);
		if(LevelStatus.player.playerGUI.invNameGUI != null)
        	LevelStatus.player.playerGUI.invNameGUI.gameObject.SetActive(!switched);
        if(LevelStatus.player.playerGUI.invAmountGUI != null)
    		LevelStatus.player.playerGUI.invAmountGUI.gameObject.SetActive(!switched);
		if(LevelStatus.player.playerGUI.invPointsGUI != null)
    		LevelStatus.player.playerGUI.invPointsGUI.gameObject.SetActive(!switched);

		if(weaponInventoryButton != null)
			weaponInventoryButton.GetComponent<GUITexture>().texture = switched ? weaponInvGUI : weaponInvTex;
	}
	
	/// <summary>
	/// The movement, fire and camera joysticks and the jump button follow
	/// GameStatus.onScreenControls, while the pause button follows touch support. This requires
	/// tpsAnim.tpsMovement and tpsCam to be non-null.
	/// </summary>
	public virtual void ShowControls()
	{
		if(LevelStatus.player.tpsAnim.tpsMovement.movementJoystick != null)
			LevelStatus.player.tpsAnim.tpsMovement.movementJoystick.gameObject.SetActive(GameStatus.onScreenControls);

		if(LevelStatus.player.tpsAnim.tpsMovement.fireJoystick != null)
			LevelStatus.player.tpsAnim.tpsMovement.fireJoystick.gameObject.SetActive(GameStatus.onScreenControls);

		if(LevelStatus.player.tpsCam.cameraJoystick != null)
			LevelStatus.player.tpsCam.cameraJoystick.gameObject.SetActive(GameStatus.onScreenControls);

		if(jumpButton != null)
			jumpButton.gameObject.SetActive(GameStatus.onScreenControls);

		if(pauseMenuButton != null)
			pauseMenuButton.gameObject.SetActive(Input.touchSupported);
	}
	
	/// <summary>
	/// The handlers from here on forward by message name; DontRequireReceiver means no error is
	/// raised when nothing handles the message.
	/// </summary>
	public virtual void Aim()
	{
		LevelStatus.player.tpsAnim.SendMessage("Aim", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void ReadyToFire()
	{
		LevelStatus.player.tpsAnim.SendMessage("ReadyToFire", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void DownSight()
	{
		LevelStatus.player.tpsCam.SendMessage("DownSight", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void LaserSight()
	{
		// Targets the current slot's weapon directly, so that weapon must be non-null; SwitchMode
		// below relies on the same.
		LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.SendMessage("LaserSight", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void SwitchCamera()
	{
		LevelStatus.player.tpsCam.SendMessage("SwitchCamera", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void NextInventory()
	{
		LevelStatus.player.SendMessage("NextInventory", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void PreviousInventory()
	{
		LevelStatus.player.SendMessage("PreviousInventory", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void UseInventory()
	{
		LevelStatus.player.SendMessage("UseInventory", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void Crouch()
	{	
		LevelStatus.player.tpsAnim.SendMessage("Crouch", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void Jump()
	{	
		LevelStatus.player.tpsAnim.SendMessage("Jump", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void Reload()
	{
		// BroadcastMessage also reaches components on the children of playerWeapons;
		// PrimarySecondary uses it the same way.
		LevelStatus.player.playerWeapons.BroadcastMessage("Reload", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void DropWeapon()
	{
		LevelStatus.player.Drop(LevelStatus.player.currentWeapon, true);
	}
	
	public virtual void NextWeapon()
	{
		LevelStatus.player.playerWeapons.SendMessage("NextWeapon", SendMessageOptions.DontRequireReceiver);	
	}	
	
	public virtual void PreviousWeapon()
	{
		LevelStatus.player.playerWeapons.SendMessage("PreviousWeapon", SendMessageOptions.DontRequireReceiver);	
	}	
	
	public virtual void SwitchMode()
	{
		LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.SendMessage("SwitchMode", SendMessageOptions.DontRequireReceiver);	
	}	
	
	public virtual void PrimarySecondary()
	{
		LevelStatus.player.playerWeapons.BroadcastMessage("PrimarySecondary", SendMessageOptions.DontRequireReceiver);	
	}	
	
	public virtual void ShowTask()
	{
		LevelStatus.pauseMenu.SendMessage("ShowTask", SendMessageOptions.DontRequireReceiver);	
	}
}
