using UnityEngine;
using System.Collections;

/// <summary>
/// AddForceOnStart.
/// </summary>
public class AddForceOnStart : MonoBehaviour 
{
	/// <summary>
	/// The from start delay.
	/// </summary>
	public float fromStartDelay;
	/// <summary>
	/// The velocity.
	/// </summary>
	public float velocity = 5;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public IEnumerator Start ()
	{
		// With a delay of 0 the velocity is still set after one yield, not in the same frame.
		yield return new WaitForSeconds(fromStartDelay);
		// Velocity is along the object's local forward axis, replacing any existing velocity.
		GetComponent<Rigidbody>().velocity = transform.TransformDirection(0, 0, velocity);
	}
}
