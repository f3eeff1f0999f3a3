/*
 * Raises a water surface while a quest stage is active and lowers it back once the stage is Done.
 * LateUpdate starts the cycle when the stage becomes Activated. It then moves the surface with
 * SmoothDamp and mirrors the new height to the underwater surface and to the underwater script's
 * level. Action swaps the normal and moving surfaces and snaps their heights. Check covers loading
 * into a stage that is already Done.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Water Level")]
public class WaterLevel : MonoBehaviour {
	public int questIndex = 12;
	public Transform waterSurfNormal;
	public Transform waterSurfToMove;
	public Transform underwaterSurf;
	public float maxWaterLevel = 20.0f;
	public float speedWaterLevel = 6.0f;
	public float startWaterLevel;
	public float speedTime = 30.0f;
	public float upTime = 320.0f;
	public float downTime = 30.0f;
	private bool triggered;
	private bool reached;
	private float currWaterLevel;
	private float bVelocity;

	void Start () {
		// Records the surface's starting height. The water always returns here after the stage,
		// and Check applies this height when the stage is already done.
		currWaterLevel = waterSurfNormal.position.y;
		
		StartCoroutine(Check());
	}

	void LateUpdate () {
		// Starts the rise once, on the first frame this component's quest index is current and its
		// quest is Activated. The triggered flag blocks a second start until the cycle ends.
		if (!triggered && GameStatus.currQuestIndex == questIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated) {
			triggered = true;
			
			Action(true);
		}
		
		if (triggered) {
			// Picks the target and smooth time. While rising, the target is maxWaterLevel, and
			// speedWaterLevel acts as a height threshold: below 6 the smooth time is upTime (320),
			// and at or above 6 it is speedTime (30). After Done, the target is the recorded
			// height and the smooth time is downTime (30).
			float Y = Mathf.SmoothDamp(waterSurfToMove.position.y, reached ? currWaterLevel : maxWaterLevel, ref bVelocity, reached ? downTime : (waterSurfToMove.position.y >= speedWaterLevel ? speedTime : upTime));
			waterSurfToMove.position = new Vector3(waterSurfToMove.position.x, Y, waterSurfToMove.position.z);
			underwaterSurf.position = new Vector3(underwaterSurf.position.x, Y, underwaterSurf.position.z);
			LevelStatus.underwaterScript.waterLevel = Y;
			
			// When the quest turns Done, the velocity is zeroed so the fall starts from rest
			// instead of carrying the rise's momentum.
			if (!reached && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done) {
				bVelocity = 0;
				reached = true;
			}
			else if (reached) {
				// Within 0.01 of the starting height the cycle ends: the surfaces swap back and
				// both flags reset, so a later activation can start it again.
				if (Mathf.Abs(waterSurfToMove.position.y - currWaterLevel) < 0.01f) {
					Action(false);
		
					reached = false;
					triggered = false;
				}
			}
		}
	}

	/// <summary>
	/// With prepare true, the moving surface is swapped in and snapped to startWaterLevel. With
	/// false, the normal surface returns and the height goes back to the recorded level. The
	/// underwater surface always takes the moving surface's new height.
	/// </summary>
	public void Action (bool prepare) {
		if (waterSurfToMove != waterSurfNormal) {
			waterSurfNormal.gameObject.SetActive(!prepare);
			waterSurfToMove.gameObject.SetActive(prepare);
		}
		
		float Y = !prepare ? currWaterLevel : startWaterLevel;
		Vector3 surfPos = waterSurfToMove.position;
		surfPos.y = Y;
		waterSurfToMove.position = surfPos;
		float y = waterSurfToMove.position.y;
		Vector3 underPos = underwaterSurf.position;
		underPos.y = y;
		underwaterSurf.position = underPos;
	}

	IEnumerator Check () {
		// The yielded value only makes the check wait one frame. If the stage is already Done by
		// then, the underwater level is set to the recorded height.
		yield return Time.timeSinceLevelLoad > 0;
		 
		if (GameStatus.currQuestIndex == questIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done) LevelStatus.underwaterScript.waterLevel = currWaterLevel;
	}
} // class WaterLevel
