using UnityEngine;

/// <summary>
/// A scenario script for the camera of the final cinematic.
/// </summary>
[AddComponentMenu("Shooter Engine/ScenarioScripts/Final Scene Camera")]
public class FinalSceneCamera : MonoBehaviour
{
	/// <summary>
	/// The final scene script.
	/// </summary>
	public FinalSceneScript finalSceneScript;
	/// <summary>
	/// Loads the level.
	/// </summary>
	public void LoadLevel (){finalSceneScript.LoadLevel();}
	public void InfoText ()
	{
		// The coroutine runs on this camera object and stops if it is disabled or destroyed.
		this.StartCoroutine_Auto(finalSceneScript.InfoText());
	}
	public void CompleteQuest (){
		// Unparents the grandparent so it no longer follows its own parent; transform.parent must
		// not be null.
		transform.parent.parent = null;
		finalSceneScript.CompleteQuest();
	}
}
