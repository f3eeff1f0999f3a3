/*
 * Deals melee damage to trigger colliders it touches. A character's part only strikes while its
 * root Player is firing or its root AnimalAI is attacking. Awake caches components, one trigger
 * callback is chosen by continuous, and Strike checks speed, attacker state and layer before
 * sending damage, sound and knockback and arming a randomized cooldown.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Strike")]
public class MeleeStrike : MonoBehaviour
{
	public bool isCharacter;
	public AudioClip[] sounds;
	public float damage;
	public float force;
	public bool continuous;
	public float strikeInterval;
	public bool considerSpeed;
	public float minSpeed;
	public LayerMask damageLayers;
	private Rigidbody rb;
	private AudioSource au;
	private Player player;
	private AnimalAI animalAI;
	private float strikeTimer;
	public MeleeStrike()
	{
		isCharacter = true;
		damage = 10f;
		force = 5f;
		strikeInterval = 1f;
		minSpeed = 0.5f;
		// A negative start keeps the cooldown open, so the first contact can strike at once.
		strikeTimer = -1f;
	}

	public virtual void Awake()
	{
		rb = base.GetComponent<UnityEngine.Rigidbody>();
		if ((bool)base.GetComponent<UnityEngine.AudioSource>())
		{
			au = base.GetComponent<UnityEngine.AudioSource>();
			au.loop = false;
			au.playOnAwake = false;
		}
		// Looked up on the root, so this component can sit on a child weapon or limb and still
		// read its owner's state.
		player = ((Player)base.transform.root.GetComponent(typeof(Player)));
		animalAI = ((AnimalAI)base.transform.root.GetComponent(typeof(AnimalAI)));
	}

	public virtual void OnTriggerEnter(Collider coll)
	{
		// A Time.time equal to strikeTimer still counts as cooling down.
		if (!continuous && !(Time.time <= strikeTimer))
		{
			Strike(coll);
		}
	}

	public virtual void OnTriggerStay(Collider coll)
	{
		if (continuous && !(Time.time <= strikeTimer))
		{
			Strike(coll);
		}
	}

	public virtual void Strike(Collider col)
	{
		if (considerSpeed && rb != null)
		{
			if (!(rb.velocity.magnitude >= minSpeed))
			{
				return;
			}
		}
		bool flag;
		if (col.transform.root != base.transform.root && isCharacter)
		{
			flag = player != null;
			if (flag)
			{
				// Fire1 only counts when there are no touches; otherwise the current animation's
				// shoot flag decides.
				flag = Input.touchCount == 0;
				if (flag)
				{
					flag = Input.GetButton("Fire1");
				}
				if (!flag)
				{
					flag = ((!(player.fpsAnim != null)) ? player.tpsAnim.shoot : player.fpsAnim.shoot);
				}
			}
			if (!flag)
			{
				flag = animalAI != null;
				if (flag)
				{
					flag = animalAI.attack;
				}
			}
		}
		else
		{
			// A character part never strikes its own root, while a non-character strikes anything,
			// its own root included.
			flag = !isCharacter;
		}
		if (flag)
		{
			// For example, layer 8 becomes bit 256, which is tested against the mask.
			int num = 1 << (col.gameObject.layer & 0x1F);
			if ((num & damageLayers.value) != 0)
			{
				Vector3 forward = base.transform.forward;
				col.transform.SendMessageUpwards("ApplyDamage", new DamageInfo(damage, forward, DamageType.Strike, false), SendMessageOptions.DontRequireReceiver);
				if ((bool)au && sounds.Length != 0)
				{
					au.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
					au.Play();
				}
				if (col.attachedRigidbody)
					col.attachedRigidbody.AddForce(forward * force, UnityEngine.ForceMode.Impulse);
				// With strikeInterval 1, the next strike opens 0.75 to 1.25 seconds later.
				strikeTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * strikeInterval;
			}
		}
	}
}
