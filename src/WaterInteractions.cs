/*
 * Detects how far the root object is in water and drives splash particles, wading ripples, their
 * audio and, for rigidbody objects, underwater drag and sinking force. Start classifies the root
 * as a CharacterController character or, when advanced is set, a collider with child rigidbodies,
 * and sizes a vertical probe ray. Once on is set, Interactions casts up, then down, then compares
 * against LevelStatus.underwaterScript.waterLevel, and clears on when nothing matches. It runs in
 * FixedUpdate when it applies forces and in Update otherwise.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Water Interactions")]
public class WaterInteractions : MonoBehaviour{
	
	//Enable/Disable water effect
	public bool on = false;
	
	//For collider-based objects
	public Transform movementContainer = null;
	public Transform standingContainer = null;
	public GameObject jumpParticle = null;
	public float jumpImpactDepth = 0.4f;
	public float jumpImpactSpeed = 0.4f;
	
	public AudioClip waterImpactSound = null;
	public AudioClip waterJumpingSound = null;
	
	public float fadeSpeed = 0.6f;
	
	// Only objects on the same layer will be able to interact with that specific water spot
	public LayerMask waterLayers;
	
	// The length between the ray origin and water line
	public float charWaterlineOffset = -0.2f;
	
	/// <summary>
	/// Requests rigidbody handling. It takes effect only when there is no CharacterController, a
	/// Collider is found on this object and the root has at least one child Rigidbody (see adv in
	/// Start).
	/// </summary>
	public bool advanced = false;
	public float objAboveWaterPart = 0.2f;
	/// <summary>
	/// Downward acceleration applied to submerged rigidbodies with normal gravity switched off. A
	/// zero or negative value lets noWaves hold the body at the surface.
	/// </summary>
	public float waterGravity = 0.2f;
	public float waterDrag = 0.6f;
	public float waterAngularDrag = 0.15f;
	public bool noWaves = true;
		
	[HideInInspector]
	public Vector3 raycastPos = Vector3.zero;
	[HideInInspector]
	public bool inWater = false;
	[HideInInspector]
	public bool underWater = false;
	[HideInInspector]
	public float waterDepth = 0.0f;
	
	// This gets all the movement/remaining emitters in order to reproduce water effects below the character
	private ParticleEmitter[] movementEmitters;
	private ParticleEmitter[] standingEmitters;
	
	/// <summary>
	/// Last state set through the Change methods. Update reads emitMovement to fade the wading
	/// audio in or out.
	/// </summary>
	private bool emitMovement = false;
	private	bool emitStand = false;
	
	private RaycastHit hitAbove = new RaycastHit();
	private RaycastHit hitBelow = new RaycastHit();
	
	private CharacterController controller = null;
	private CharacterMotor cm = null;
	private Player player = null;
	
	private Transform tr = null;

	private Collider col = null;
	private Rigidbody[] rbs = null;
	
	private AudioSource movementAudio = null;
	
	private float characterHeight = 0;
	private float characterOffset = 0;
	
	private bool grounded = false;
	private bool jumped = false;
	/// <summary>
	/// Keeps the landing splash to once per airborne stretch; it is reset when grounded again.
	/// </summary>
	private bool emittedHit = false;
	
	/// <summary>
	/// Seconds spent not grounded. A splash needs more than 0.1, so brief ground losses do not
	/// splash.
	/// </summary>
	private float jumpTimer = 0;
	
	/// <summary>
	/// True selects physics mode: Interactions moves to FixedUpdate and changes rigidbody gravity,
	/// drag and forces.
	/// </summary>
	private bool adv = false ;
	
	private Vector3 lastPositon;
	private Vector3 currentPosition;
	
	public void Start(){
		
		// Every lookup and position read uses the hierarchy root, so this component can sit on a
		// child object.
		tr = transform.root;
		
		// is character controller
		controller = tr.GetComponent( typeof( CharacterController )) as CharacterController;
		
		if( controller != null ){
			cm = tr.GetComponent( typeof( CharacterMotor ))  as CharacterMotor;
			player = tr.GetComponent( typeof( Player )) as Player;
		}else
		// is advanced non-character controller object ( with a collider and a rigidbody or multiple rigidbodies/colliders )
		if(  advanced ){
			col = GetComponent( typeof( Collider )) as Collider;
			rbs = tr.GetComponentsInChildren<Rigidbody>();
		}
		
		// col is only assigned in the advanced branch, so this sizing applies only to collider
		// objects. For controllers Interactions recomputes height and offset every call.
		if( col != null ){
			
			// With positive waterGravity the body is meant to sink, so the ray covers the whole
			// collider and no part is kept above water.
			if( waterGravity > 0 ) objAboveWaterPart = 0;
			
			// Example: a collider 2 tall with objAboveWaterPart 0.2 gives characterHeight 2 - 0.4
			// = 1.6 and characterOffset 1 - 0.4 = 0.6. The ray starts 0.4 below the top and
			// reaches the bottom, so a floating body settles with 0.4 above the surface.
			if( ( col.bounds.size.y - (col.bounds.size.y * Mathf.Clamp01( objAboveWaterPart )) ) > 0.02f ){
				characterHeight = col.bounds.size.y - (col.bounds.size.y * Mathf.Clamp01( objAboveWaterPart ));
				characterOffset = (col.bounds.size.y * 0.5f) - (col.bounds.size.y * Mathf.Clamp01( objAboveWaterPart ));
			}else{
				// Keeps the ray at least 0.02 long. For size 2 the offset is 1 - 1.98 = -0.98,
				// which starts the ray 0.02 above the bottom.
				characterHeight = 0.02f;
				characterOffset = (col.bounds.size.y * 0.5f) - ((col.bounds.size.y - 0.02f));
			}
		}
		
		// get movement base emitters
		movementEmitters = movementContainer.GetComponentsInChildren<ParticleEmitter>();
		
		// get standing  base emitters
		standingEmitters = standingContainer.GetComponentsInChildren<ParticleEmitter>();
		
		movementAudio = movementContainer.GetComponent(typeof(AudioSource)) as AudioSource;
		movementAudio.volume = 0;
		
		
		// Term order matters: rbs is assigned only in the advanced branch, and the !advanced and
		// controller checks short-circuit before rbs.Length is read in the cases where it is null.
		if( !advanced || controller != null || col == null || rbs.Length == 0) 	adv = false;
		else 
		if( advanced && col != null && rbs.Length > 0) adv = true;
		
	}

	 public void Update(){
		
		// For the player, the shared waterLevel being above the root position is enough to start
		// interactions without a trigger.
		if(!on && player != null && GameStatus.enableWaterEffects ){
			if( LevelStatus.underwaterScript.waterLevel > tr.position.y ){
				on = true;
			}
		}
		
		// change the movement fade
		if( emitMovement ){
			
			// Fades in at fadeSpeed per second up to 0.65. With fadeSpeed 0.6 a fade from silence
			// takes about 1.1 s.
			if( movementAudio.volume < 0.65f ){
				if( !movementAudio.isPlaying ) movementAudio.Play();
				movementAudio.volume += Time.deltaTime * fadeSpeed;
			}else
			if( movementAudio.volume >= 0.65f ) movementAudio.volume = 0.65f;
			
		}else
		if( movementAudio.isPlaying ){
			
			// Fades out twice as fast and pauses once the volume reaches zero, so a later fade-in
			// resumes the same source.
			if( movementAudio.volume > 0 )
			movementAudio.volume -= (Time.deltaTime * fadeSpeed) * 2;
			else
			if( movementAudio.volume <=  0 ) movementAudio.Pause();
		}
		
		// Non-physics objects update with the frame. Rigidbody objects update in FixedUpdate so
		// the added forces match the physics step.
		if(on && adv == false )	Interactions();
	}
	
	 public void FixedUpdate(){
		if( on && adv == true )	Interactions();
	}
	
	/// <summary>
	/// The col parameter here is the entered collider and shadows the field of the same name.
	/// </summary>
	public void OnTriggerEnter( Collider col){

		if( col.CompareTag( "Water" )) {
			
			// Already active objects return early, so re-entering water does not repeat the entry
			// splash.
			if( on ) return;
			
			on = ( GameStatus.enableWaterEffects ) ? true :  false;
			inWater =  on;
			
			if( on == true ){ 
				
				bool sg = false;
				
				if( controller != null ){
					if( !cm.grounded) sg = true;
					else sg = false;
				}else{
					// Non-controller objects splash only when the first child rigidbody moves at
					// jumpImpactSpeed or faster.
					if( rbs != null && rbs.Length > 0 && rbs[0] != null ) if( rbs[0].velocity.magnitude >= jumpImpactSpeed) sg = true;
				}			
				
				if( sg == true ){
					Vector3 p = transform.position;
					// Splash is placed at this object's horizontal position and at the height of
					// the water trigger's transform.
					p.y = col.transform.position.y;
					EmitJumpParticles(true, p);
				}
				
			}
		}
	}

	public void Interactions(){
	
		// Skips paused frames and inactive roots, so timers, flags and forces do not change while
		// the game is stopped.
		if( Time.deltaTime == 0 || Time.timeScale == 0 ) return;
		if( !tr.gameObject.activeSelf ) return;
		
		
		float characterSpeed = 0;
		
		if( controller != null){
			
			characterHeight = controller.height + charWaterlineOffset;
			// Example: height 2, center.y 1 and offset -0.2 give characterOffset 1.8 and
			// characterHeight 1.8, so the ray runs from 1.8 above the root down to the root
			// position.
			characterOffset =( controller.height * 0.5f) + controller.center.y + charWaterlineOffset;
				
				
			raycastPos = tr.position + new Vector3( 0, characterOffset, 0 );
			Debug.DrawRay (raycastPos, -Vector3.up * characterHeight, Color.red);
				
			characterSpeed = controller.velocity.magnitude;
			
			grounded = cm.grounded  ;
			
			// Counts as jumping on the Jump button press or the jump flag of fpsAnim, or of
			// tpsAnim when fpsAnim is null.
			if( player != null ) jumped = ( Input.GetButtonDown("Jump") || (( player.fpsAnim != null ) ? player.fpsAnim.fpsJumping.doJump : player.tpsAnim.tpsJumping.doJump  )) ? true : false;
				
				
		}else
		if( col != null ){
			
			raycastPos = col.bounds.center + new Vector3( 0, characterOffset, 0 );
			Debug.DrawRay (raycastPos, -Vector3.up * characterHeight, Color.red);
				
			if( col.attachedRigidbody != null ){
				characterSpeed = col.attachedRigidbody.velocity.magnitude;
				// A rigidbody slower than jumpImpactSpeed counts as grounded, and any faster one
				// counts as having jumped.
				grounded  = ( characterSpeed < jumpImpactSpeed );
				jumped = !grounded;
			}else{
			
				lastPositon = currentPosition;
				currentPosition = new Vector3( tr.position.x, 0, tr.position.z ); 
				Vector3 moveDirection = ( currentPosition - lastPositon).normalized;
				// Normalized horizontal displacement, so speed is 1 after any movement and 0 when
				// still. grounded and jumped keep their previous values in this branch.
				characterSpeed = moveDirection.magnitude;
			}
			
		}
		
		if( grounded == true ){
			jumpTimer = 0;
			emittedHit = false; 
		}else jumpTimer += Time.deltaTime;
		
		// A Water hit straight above the ray origin means the probe point is submerged. The ray
		// has unlimited length.
		if( GameStatus.enableWaterEffects && Physics.Raycast ( raycastPos, Vector3.up , out hitAbove, Mathf.Infinity, waterLayers.value ) && hitAbove.collider.CompareTag("Water") ){
			
				underWater = true;
				
				// Only the player writes the shared waterLevel, which UnderwaterEffects and the
				// fallback branches below read.
				if( player != null ) LevelStatus.underwaterScript.waterLevel =  hitAbove.point.y ;
				
				if( adv ){
					
					foreach( Rigidbody r in rbs){
						if( r != null ){
							r.useGravity = false;
							r.drag = waterDrag;
							r.angularDrag = waterAngularDrag;		
							// With gravity off this force gives a downward acceleration of
							// waterGravity: 0.2 sinks at 0.2 m/s² instead of the usual gravity,
							// further slowed by waterDrag.
							r.AddForce (new Vector3 (0, -waterGravity * r.mass, 0));
						}
					}
					
				}
				
				ChangeMovementState ( false );
				ChangeStandingState ( false );
				
				Debug.DrawRay (raycastPos, Vector3.up * (hitAbove.distance), Color.blue);
			
		}else
		if( GameStatus.enableWaterEffects && Physics.Raycast ( raycastPos, - Vector3.up, out hitBelow,  characterHeight, waterLayers.value ) && hitBelow.collider.CompareTag("Water") ){
		
				inWater = true;
				
				if( player != null ) LevelStatus.underwaterScript.waterLevel =  hitBelow.point.y;
				
				// Example: characterHeight 1.8 and water found 1.2 below the origin give a depth
				// of 0.6.
				waterDepth = characterHeight - hitBelow.distance;
				
				
				// Runs only on the frame after being submerged, when the origin has just risen
				// through the surface.
				if( adv && underWater == true ){
					
					if( noWaves == true ){
							
						// If waterGravity is zero or negative and the surface is within 0.02,
						// vertical velocity is zeroed to hold the body at the waterline. At
						// exactly 0.02 neither case applies and underWater stays true.
						if( waterGravity <= 0 && hitBelow.distance < 0.02f ){
							
							foreach( Rigidbody r in rbs){
								if( r != null ){
									r.useGravity = false;
									r.drag = waterDrag;
									r.angularDrag = waterAngularDrag;									
									r.velocity = new Vector3( r.velocity.x, 0, r.velocity.z );
								}
							}
							
						}else
						if( hitBelow.distance > 0.02f ){
							
							foreach( Rigidbody r in rbs){
								if( r != null ){
									r.useGravity = true;
									r.drag = 0;
									r.angularDrag = 0.05f;									
								}
							}
							underWater = false;
						}
						
					}else{							
						
						foreach( Rigidbody r in rbs){
							if( r != null ){
								r.useGravity = true;
								r.drag = 0;
								r.angularDrag = 0.05f;									
							}
						}
						underWater = false;
					}
					
				}else underWater = false;
				
				Debug.DrawRay (raycastPos, -Vector3.up * hitBelow.distance, Color.cyan);
				
				
				if( grounded == false ){
					
					// Controllers splash only when landing deeper than jumpImpactDepth (0.6 above
					// exceeds the default 0.4). Collider objects splash at any depth.
					if( controller != null && waterDepth > jumpImpactDepth && emittedHit == false && jumpTimer > 0.1f ){
						emittedHit = true;
						jumped = false;
						EmitJumpParticles(true, hitBelow.point);
						ChangeMovementState ( false );
						ChangeStandingState ( false );
					}else
					if(col != null && emittedHit == false && jumpTimer > 0.1f ){
						emittedHit = true;
						jumped = false;
						EmitJumpParticles(true, hitBelow.point);
						ChangeMovementState ( false );
						ChangeStandingState ( false );
					}
					
				}else
				if( jumped == true ){
					ChangeMovementState ( false );
					ChangeStandingState ( false );
				}else
				if( grounded == true ){
					// Above 0.2 ripples trail under the moving object; otherwise standing ripples
					// show. Containers are lifted 0.01 above the surface.
					if( characterSpeed > 0.2f ){
						
						movementContainer.position =  hitBelow.point;
						movementContainer.position = new Vector3( movementContainer.position.x, movementContainer.position.y + 0.01f, movementContainer.position.z  );
						
						ChangeMovementState ( true );
						ChangeStandingState ( false );
						
					}else{
	
						standingContainer.position =  hitBelow.point;
						standingContainer.position = new Vector3( standingContainer.position.x, standingContainer.position.y + 0.01f, standingContainer.position.z);
	
						ChangeMovementState( false );
						ChangeStandingState ( true );
						
					}
				}
				
		 }else
		 if( player != null && GameStatus.enableWaterEffects  && LevelStatus.underwaterScript.waterLevel >= raycastPos.y  ) {
		 	
		 	
		 		underWater = true;
		 	
		 		if( adv ){
					foreach( Rigidbody r in rbs){
						if( r != null ){
							r.useGravity = false;
							r.drag = waterDrag;
							r.angularDrag = waterAngularDrag;		
							r.AddForce (new Vector3 (0, -waterGravity * r.mass, 0));
						}
					}
					
				}
				
				ChangeMovementState ( false );
				ChangeStandingState ( false );
				
				Debug.DrawRay (raycastPos, Vector3.up * (LevelStatus.underwaterScript.waterLevel - raycastPos.y), Color.blue);
		 
		 }else
		 if( player != null && GameStatus.enableWaterEffects && LevelStatus.underwaterScript.waterLevel >= (raycastPos.y - characterHeight) ) {
		 	
		 		inWater = true;
		 		
		 		// Distance from the ray origin down to the water. Example: origin 3.0 and
		 		// waterLevel 2.5 give newHeight 0.5, waterAtFeet at y 2.5 and, with
		 		// characterHeight 1.8, a depth of 1.3.
		 		float newHeight  =  raycastPos.y - LevelStatus.underwaterScript.waterLevel;
		 		
		 		Vector3 waterAtFeet  = new Vector3(raycastPos.x, raycastPos.y  - newHeight , raycastPos.z );
				
				waterDepth = characterHeight - newHeight;
				
				if( adv && underWater == true ){
				
					if( noWaves == true ){
							
						if( waterGravity <= 0 && newHeight < 0.02f ){
							
							foreach( Rigidbody r in rbs){
								if( r != null ){
									r.useGravity = false;
									r.drag = waterDrag;
									r.angularDrag = waterAngularDrag;									
									r.velocity = new Vector3( r.velocity.x, 0, r.velocity.z );
								}
							}
							
						}else
						if( newHeight > 0.02f ){
							
							foreach( Rigidbody r in rbs){
								if( r != null ){
									r.useGravity = true;
									r.drag = 0;
									r.angularDrag = 0.05f;									
								}
							}
							underWater = false;
						}
						
					}else{							
						
						foreach( Rigidbody r in rbs){
							if( r != null ){
								r.useGravity = true;
								r.drag = 0;
								r.angularDrag = 0.05f;		
							}
						}
						underWater = false;
					}
					
				}else underWater = false;
				
				
				Debug.DrawRay (raycastPos,  -Vector3.up * newHeight, Color.cyan);
				
				if( grounded == false ){
					
					if( controller != null && waterDepth > jumpImpactDepth && emittedHit == false && jumpTimer > 0.1f ){
						emittedHit = true;
						jumped = false;
						EmitJumpParticles(true, waterAtFeet);
						ChangeMovementState ( false );
						ChangeStandingState ( false );
					}else
					if(col != null && emittedHit == false && jumpTimer > 0.1f ){
						emittedHit = true;
						jumped = false;
						EmitJumpParticles(true, waterAtFeet);
						ChangeMovementState ( false );
						ChangeStandingState ( false );
					}
					
				}else
				if( jumped == true ){
					ChangeMovementState ( false );
					ChangeStandingState ( false );
				}else
				if( grounded == true ){
					if( characterSpeed > 0.2f ){
						
						movementContainer.position =  waterAtFeet;
						movementContainer.position = new Vector3( movementContainer.position.x, movementContainer.position.y + 0.01f, movementContainer.position.z  );
						
						ChangeMovementState ( true );
						ChangeStandingState ( false );
					
					}else{
		
						standingContainer.position =  waterAtFeet;
						standingContainer.position = new Vector3( standingContainer.position.x, standingContainer.position.y + 0.01f, standingContainer.position.z  );
			
						ChangeMovementState ( false );
						ChangeStandingState ( true );
					}
				}
		 }else{
				
				ChangeMovementState ( false );
				ChangeStandingState ( false );
				
				// Rigidbody settings are restored only when the object was in or under water, so
				// dry frames leave them unchanged.
				if( underWater == true || inWater == true ){
					
					if( adv ){
						
						foreach( Rigidbody r in rbs){
							if( r != null ){
								r.useGravity = true;
								r.drag =  0;
								r.angularDrag = 0.05f;
							}
						}
						
					}
					
					waterDepth = 0;
					inWater = false;
					underWater = false;
				}
				
				// Clearing on stops Interactions until a Water trigger or the player's waterLevel
				// check sets it again.
				on = false;
				
		}
		
	}
	
	/// <summary>
	/// b chooses between the impact and jumping clips; every call in this class passes true.
	/// </summary>
	public void  EmitJumpParticles ( bool b, Vector3 hitBelow  ){		
	
		// Lifted 0.01 above the given point, the same lift used for the ripple containers.
		hitBelow.y += 0.01f;
		
		GameObject go  = Spawner.Spawn(  jumpParticle, hitBelow, Quaternion.identity );
		
		if(  go.GetComponent<AudioSource>() != null ){
			// Each clip is scaled by the spawned source's own volume, so the impact sound plays at
			// half of it.
			if( b ) go.GetComponent<AudioSource>().PlayOneShot( waterImpactSound, 0.5f * go.GetComponent<AudioSource>().volume );
			else  go.GetComponent<AudioSource>().PlayOneShot( waterJumpingSound, 1 * go.GetComponent<AudioSource>().volume );
		}
		
		ParticleEmitter temp = null;
		
		// Only direct children are checked. Each found emitter has continuous emission turned off
		// and emits one burst.
		for( int o = 0; o < go.transform.childCount; o++ ){
			temp = go.transform.GetChild(o).GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
			
			if( temp == null ) continue;
				temp.emit = false;
				temp.Emit();
						
		}
		
		TimedObjectDestructor script = go.AddComponent<TimedObjectDestructor>();
		script.timeOut = 2;
		
		
	}
	
	public void  ChangeMovementState ( bool b ){
		
		// Returns early when the state is unchanged, so emitters are rewritten only on a change
		// even though Interactions calls this every run.
		if( b == emitMovement ) return;
		
		emitMovement = b;
		for( int o = 0 ; o < movementEmitters.Length ; o++) movementEmitters[o].emit = b;		
	}
	
	public void  ChangeStandingState ( bool b ){
		
		if( b == emitStand ) return;
		
		emitStand = b;
		for( int o = 0 ; o < standingEmitters.Length ; o++) standingEmitters[o].emit = b;	
	
	}
	
	public void OnDisable(){
		
		// Both arrays are null until Start has run, so a disable before Start returns here.
		if( movementEmitters == null && standingEmitters == null ) return;
		
		emitMovement = false;
		emitStand = false;
			
		for( int o = 0; o < movementEmitters.Length; o++ )
				if( movementEmitters[o] != null ) movementEmitters[o].emit =  false;
		
		for( int o = 0; o < standingEmitters.Length; o++ ) 
				if( standingEmitters[o] != null ) standingEmitters[o].emit =  false;
				
	}
	
	public void OnDestroy(){
		
		
		if( movementEmitters == null && standingEmitters == null ) return;
			
		for( int o = 0; o < movementEmitters.Length; o++ )
				if( movementEmitters[o] != null ) movementEmitters[o].emit =  false;
		
		for( int o = 0; o < standingEmitters.Length; o++ ) 
				if( standingEmitters[o] != null ) standingEmitters[o].emit =  false;
		
			
		// After emission stops, each container gets a TimedObjectDestructor with a 2 second
		// timeOut, attached before this component goes away.
		if( movementContainer != null ){
			TimedObjectDestructor ts = movementContainer.gameObject.AddComponent<TimedObjectDestructor>() as TimedObjectDestructor;
			ts.timeOut = 2;
		}
		
		if( standingContainer != null ){
			TimedObjectDestructor vs = standingContainer.gameObject.AddComponent<TimedObjectDestructor>() as TimedObjectDestructor;
			vs.timeOut = 2;
		}
		
	}
	
}
