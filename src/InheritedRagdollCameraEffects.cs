/*
 * Copies, once at Start, the enabled state of each listed image-effect component from the player's
 * camera to the component of the same name here. The first-person camera is used if present, else
 * the third-person one, and names missing on either side are skipped.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/Inherited Ragdoll Camera Effects")]
public class InheritedRagdollCameraEffects : MonoBehaviour {
	public string[]  inheritedEffects = new string[] {
		"MobileBloom",
		"ColoredNoise",
		"DepthOfField34"
	};
	Player  player;
	Transform  playerCamera;

	public virtual void  Start (){
		player = LevelStatus.player;
		playerCamera = (player.fpsCam != null) ? player.fpsCam.transform : player.tpsCam.transform;
		{
			var  effectNames = inheritedEffects;
			var  count = effectNames.Length;
			for (var  i = 0; i < count; ++i) {
				var  c = effectNames[i];
				var  effect = GetComponent(c) as MonoBehaviour;
				var  playerCameraEffect = playerCamera.GetComponent(c) as MonoBehaviour;
				if (effect != null && playerCameraEffect != null) {
					effect.enabled = playerCameraEffect.enabled;
				}
			}
		}
	}
}
