/*
 * Applies one-shot explosion damage and a physics push to everything within explosionRadius as
 * soon as the component starts, so it acts once per spawned object.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage")]
public class DetonatorDamage : MonoBehaviour
{
	public float					explosionRadius 		= 5.0f;
	public float					explosionDamage 		= 250.0f;
	public bool						addForce 				= true;
	public float					explosionForce 			= 3500.0f;
	
	public LayerMask				explosionLayerMask 		= -1;
	
	public void Start ()
	{
		Vector3 position									= transform.position;
				
		Collider[] colliders 								= Physics.OverlapSphere(position, explosionRadius, explosionLayerMask);
		
		foreach (Collider hit in colliders)
		{
			// Distance is measured to the nearest point of each collider's bounds, so a collider
			// containing the centre gets distance 0 and full damage; e.g. radius 5 and distance 2
			// give (1 - 0.4) × 250 = 150.
			Vector3 closestPoint 							= hit.ClosestPointOnBounds(position);
			float distance 									= Vector3.Distance(closestPoint, position);
			float damage 									= 1 - Mathf.Clamp01(distance / explosionRadius);
			damage											*= explosionDamage;
			
			// The message goes to the hit object and its ancestors; objects without ApplyDamage
			// are skipped silently.
			hit.SendMessageUpwards("ApplyDamage", new DamageInfo(damage, hit.transform.position - position, DamageType.Explosion, false), SendMessageOptions.DontRequireReceiver);
		}
		
		if (addForce)
		{
			colliders	 									= Physics.OverlapSphere(position, explosionRadius, explosionLayerMask);
			
			foreach (Collider hit in colliders)
			{
				if (hit.GetComponent<Rigidbody>()) hit.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, position, explosionRadius, 3.0f);
			}
		}
	}
}
