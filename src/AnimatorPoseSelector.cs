using UnityEngine;

/// <summary>
/// Controls transition to other poses.
/// </summary>
[AddComponentMenu("Shooter Engine/Enemy/Animator Pose Selector")]
public class AnimatorPoseSelector : MonoBehaviour 
{
	/// <summary>
	/// The enemy's pose on start.
	/// </summary>
	public AvatarPose poseOnStart = AvatarPose.Stand;
	
	private Animator avatar;

	//////////////////////////////////////////////////
	// Start the instance of the class
	//////////////////////////////////////////////////
	public void Start () 
	{
		avatar = GetComponent<Animator>();
		// The enum value is passed as the integer the Animator's "pose" parameter expects.
		SetPose((int)poseOnStart);
	}
	
	//////////////////////////////////////////////////
	// Change pose transition
	//////////////////////////////////////////////////
	public void SetPose (int pose)
	{
		// Without an Animator, SetPose does nothing, including when it is called before Start.
		if (avatar != null)
			avatar.SetInteger("pose", pose);
	}
}
