using UnityEngine;

/// <summary>
/// The interactive behaviour. Destroys any object with the specified name that enters the trigger.
/// </summary>
[AddComponentMenu("Shooter Engine/Misc/Destroy Object By Name")]
[RequireComponent(typeof(Rigidbody))]
public class DestroyObjectByName : MonoBehaviour 
{
	/// <summary>
	/// The name to destroy.
	/// </summary>
	public string nameToDestroy = string.Empty;

	///<summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="col">Col.</param>
	public void OnTriggerEnter (Collider col)
	{
		// Exact, case-sensitive match on the whole name.
		if(col.gameObject.name == nameToDestroy)
			Spawner.Destroy(col.gameObject);
	}
	
	/// <summary>
	/// The component's inspector config message. Only if editor is enabled
	/// </summary>
	public void Reset ()
	{
		// A kinematic body allows trigger events without being moved by physics.
		if(GetComponent<Rigidbody>() != null)
			GetComponent<Rigidbody>().isKinematic = true;
	}
}
