/*
 * Explodes on start like a plain detonator, but a line check against obstacleLayerMask picks
 * between the full and the reduced damage and force for each collider in the radius.
 */
using UnityEngine;
 
[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage Check Visibility")]
public class DetonatorDamageCheckVisibility : MonoBehaviour
{
	public float					explosionRadius 		= 5.0f;
	
	public float					explosionDamage 		= 250.0f;
	public float					invisibleDamage 		= 15.0f;
	
	public bool						addForce 				= true;
	public float					explosionForce 			= 3500.0f;
	public float					invisibleForce 			= 350.0f;
	
	public LayerMask				explosionLayerMask 		= -1;
	public LayerMask				obstacleLayerMask 		= 1;
	
	public void Start ()
	{
		bool visible										= false;
		
		Vector3 position									= transform.position;
				
		Collider[] colliders 								= Physics.OverlapSphere(position, explosionRadius, explosionLayerMask);

		foreach (Collider hit in colliders)
		{
			Vector3 closestPoint 							= hit.ClosestPointOnBounds(position);							
			float distance 									= Vector3.Distance(closestPoint, position);
			
			// Linecast is true when an obstacle collider lies between the centre and the
			// collider's nearest point; in that case invisibleDamage replaces explosionDamage,
			// e.g. distance 2 of radius 5 gives 0.6 × 15 = 9.
			visible											= Physics.Linecast (position, closestPoint, obstacleLayerMask);
			float damage 									= 1 - Mathf.Clamp01(distance / explosionRadius);
			damage											*= ((!visible) ? explosionDamage : invisibleDamage);
			
			// Unlike SendMessageUpwards, this sends ApplyDamage only to the hit collider's own
			// GameObject.
			hit.SendMessage("ApplyDamage", new DamageInfo(damage, hit.transform.position - position, DamageType.Explosion, false), SendMessageOptions.DontRequireReceiver);
		}
		
		if (addForce)
		{
			colliders	 									= Physics.OverlapSphere(position, explosionRadius, explosionLayerMask);
			
			foreach (Collider hit in colliders)
			{
				// The force check aims at the collider's transform position rather than its
				// nearest point, so the damage and force checks can disagree for one object.
				visible										= Physics.Linecast (position, hit.transform.position, obstacleLayerMask);
				
				if (hit.GetComponent<Rigidbody>()) hit.GetComponent<Rigidbody>().AddExplosionForce((!visible) ? explosionForce : invisibleForce, position, explosionRadius, 3.0f);
			}
		}
	}
}
