/*
 * Moves a dropped item: Bounce throws it with a velocity (scaled by speed), gravity pulls it down,
 * and it comes to rest on the first solid collider below it (found by a ray straight down). busy
 * stays true until then, so a Pickup on it cannot be taken in mid-air.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Droppable Mover")]
public class DroppableMover : MonoBehaviour
{
	public float speed = 5.0f;			// multiplies the velocity given to Bounce
	public float gravity = 9.81f;
	public float groundOffset = 0.0f;	// height of the pivot above the ground at rest
	public LayerMask groundLayers = -1;

	[HideInInspector]
	public bool busy = false;

	private Vector3 velocity;

	public void Bounce(Vector3 vel)
	{
		velocity = vel * speed;
		busy = true;
	}

	public void Update()
	{
		if (!busy)
			return;
		velocity.y -= gravity * Time.deltaTime;
		Vector3 step = velocity * Time.deltaTime;
		Vector3 ground;
		if (!Ground(out ground))
		{
			// Nothing below to fall onto: it stays where it is.
			busy = false;
			return;
		}
		if (velocity.y <= 0 && transform.position.y - ground.y - groundOffset <= -step.y)
		{
			transform.position = ground + Vector3.up * groundOffset;
			velocity = Vector3.zero;
			busy = false;
			return;
		}
		transform.position += step;
	}

	// The nearest solid collider straight below; its own colliders are switched off meanwhile.
	bool Ground(out Vector3 ground)
	{
		Collider[] own = GetComponentsInChildren<Collider>();
		bool[] was = new bool[own.Length];
		for (int i = 0; i < own.Length; i++) { was[i] = own[i].enabled; own[i].enabled = false; }
		Vector3 from = transform.position;
		bool found = false;
		RaycastHit hit = new RaycastHit();
		for (int i = 0; i < 8 && Physics.Raycast(from, Vector3.down, out hit, Mathf.Infinity, groundLayers); i++)
		{
			if (!hit.collider.isTrigger) { found = true; break; }
			from = hit.point + Vector3.down * 0.05f;	// pass through triggers
		}
		ground = found ? hit.point : Vector3.zero;
		for (int i = 0; i < own.Length; i++) own[i].enabled = was[i];
		return found;
	}
}
