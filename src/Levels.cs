/*
 * Serializable data holders edited in the Inspector. Each Levels entry names a scene with its
 * description, thumbnails and an array of Quests. Each quest has its own level, task text, flags
 * and a delay before its task is shown.
 */
using UnityEngine;

/// <summary>
/// Levels.
/// </summary>
[System.Serializable]
public class Quests {
			
	public string level;
	public string additionalLevel = string.Empty;
	public bool questDone = false;
	public bool isMandatory = false;
	public bool activateNext = false;
	public string questDescription;
	public string questTask = string.Empty;
	public Texture questThumbnail;
	public float showTaskDelay = 6f;
	/// <summary>
	/// The quest state is hidden from the Inspector but still serialized, and every quest starts as
	/// NotActivated.
	/// </summary>
	[HideInInspector]
	public QuestState questState = QuestState.NotActivated;
	// Quests' number.
	[HideInInspector]
	public int number;
}

[System.Serializable]
public class Levels {
	
	public string level = "Level01";
	public string additionalLevel = string.Empty;
	// Level is done?
	public bool levelDone = false;
	public string levelDescription = "Tiberius Station";
	public string levelTask = string.Empty;
	public Texture levelThumbnail;
	public Texture2D loadFadeTexture;
	// Levels' quests.
	public Quests[] quests;
	public bool runFirstQuestOnStart = false;
}
