using UnityEngine;

//The only purpose of this script is to handle certain effects whose sounds got messed up 
//by pitch bending but aren't objects that usually "go away", like barrels or crates.

[AddComponentMenu("Shooter Engine/Audio/Restore Pitch On Activation")]
public class RestorePitchOnActivation : MonoBehaviour
{
	/// <summary>
	/// Any pitch left over from an earlier use is reset to 1 on every activation.
	/// </summary>
	public virtual void OnEnable ()
	{
		AudioSource au = GetComponent<AudioSource>();
		
		if(au != null)
			au.pitch = 1.0f;
	}
}
