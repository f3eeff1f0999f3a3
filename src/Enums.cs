/// <summary>
/// Serializable enums that name fixed sets of choices: a numbered list of action kinds, plus
/// smaller sets for path modes, poses, bomb, damage, footprint, game and gate types.
/// </summary>
[System.Serializable]
public enum ActionType
{
	/// <summary>
	/// Each value is pinned explicitly from 0 to 43, and Unity stores enum fields by number, so
	/// changing or reusing a number turns saved fields into a different action.
	/// </summary>
	PlayAudio = 0,
	StopAudio = 1,
	AudioPlayStopTrigger = 2,
	AudioPlayPauseTrigger = 3,
	AudioChangeVolTrigger = 4,
	PlayAnimation = 5,
	StopAnimation = 6,
	AnimationPlayStopTrigger = 7,
	SetActive = 8,
	SetInactive = 9,
	ActiveInactiveTrigger = 10,
	BroadcastMsgDetonate = 11,
	DestroyObject = 12,
	InfoText = 13,
	GameOver = 14,
	PlayIntroMovie = 15,
	PlayIntroCamera = 16,
	OpenLevelStatusGate = 17,
	AnimatedCamera = 18,
	LevelCompleted = 19,
	SetNewRadarTarget = 20,
	ActivateQuest = 21,
	CompleteQuest = 22,
	PlayerHungerOn = 23,
	PlayerHungerOff = 24,
	SetRecruitNumber = 25,
	SetMaxLevelFriends = 26,
	SetMaxLevelEnemies = 27,
	BroadcastMessage = 28,
	AddLevelScore = 29,
	QuestCompletedMusic = 30,
	NewLevelTask = 31,
	SetDefaultTask = 32,
	CavesOn = 33,
	CavesOff = 34,
	InHouseOn = 35,
	InHouseOff = 36,
	SetAIZone = 37,
	SetPlayerAsEnemyForRespawn = 38,
	OpenDoors = 39,
	CloseDoors = 40,
	DoorsUseTrigger = 41,
	RestartRespawn = 42,
	SetTime = 43
}

[System.Serializable]
public enum AnimalPathType { None, Internal, AStar }

[System.Serializable]
public enum AvatarPose { Stand, StandAim, Crouch, CrouchAim, Idle, Idle2, Idle3 }

[System.Serializable]
public enum BombType { ActivateBomb, DeactivateBomb }

[System.Serializable]
public enum DamageType { Strike, Bullet, Explosion, Water, Fall }

[System.Serializable]
public enum EnemyPathType { None, Internal, AStar }

[System.Serializable]
public enum FootprintsType { Blood, Water }

[System.Serializable]
public enum FriendlyPathType { None, Internal, AStar }

/// <summary>
/// Undefined is 0, the value an unset field gets by default.
/// </summary>
[System.Serializable]
public enum GameType { Undefined, FirstPerson, ThirdPerson }

[System.Serializable]
public enum GateType { GateOff, AllEnemiesKilled, AllItemsFound, AllDoorsOpened, AllObjectsDestroyed }
