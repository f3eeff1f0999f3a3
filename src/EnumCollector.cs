/*
 * Groups the game's shared enums, each marked with the Serializable attribute from System so its
 * values can be serialized with the objects that hold them. All are plain enums that declare
 * values and no behaviour.
 */
using System;

//intro types
[Serializable]
public enum IntroType
{
    NoIntro,
    IntroMovie,	
    IntroCamera,	
}
//joysticks
[Serializable]
public enum JoystickType
{
	/// <summary>
	/// The explicit values fix each member's integer, so reordering these lines would not change
	/// which number a stored value maps to.
	/// </summary>
	Joystick=0,
	TouchPad=1,
	Button=2,
	SwipeLeft=3,
	SwipeRight=4,
	SwipeUp=5,
	SwipeDown=6,
}
//key types
[Serializable]
public enum KeyType
{
	/// <summary>
	/// The three keys take 0 to 2, and AnotherInventory takes 3.
	/// </summary>
	FirstKey=0,
	SecondKey=1,
	ThirdKey=2,
	AnotherInventory=3,
}
//texture menu materials
[Serializable]
public enum MaterialType
{
	RendererMaterial,
	ProjectorMaterial,
}
//movement transfer on jump
[Serializable]
public enum MovementTransferOnJump
{
	None,
	InitTransfer,	
	PermaTransfer,	
	PermaLocked,	
}
//menu pages
[Serializable]
public enum Pages
{
    None,
    Main,	
    LoadLevels,	
    Options,	
    Credits,	
}
//waypoint navigation
[Serializable]
public enum PathType
{
	None,
	Internal,
	AStar,
}
//pickup types
[Serializable]
public enum PickupType
{
	Ammo,
	Weapon,
	/// <summary>
	/// These key members share names with KeyType but not values: FirstKey is 2 here and 0 in
	/// KeyType, so casting an integer from one enum to the other would pick a different member.
	/// </summary>
	FirstKey,
	SecondKey,
	ThirdKey,
	Score,
	Life,
	Health,
	HealthBag,
	Food,
	Item,
	Drugs,
	Armor,
}
//prefab recognition
[Serializable]
public enum PrefabRecognition
{
    /// <summary>
    /// Same members in the same order as Recognition, so each name has the same integer in both.
    /// </summary>
    Auto,
    Enemy,
    Friend,
    Neutral,
}
//quests
[Serializable]
public enum QuestState
{
	NotActivated,
	Activated,
	Completed,
	Done,
}
//targeting radar orientation
[Serializable]
public enum RadarSnap
{
	Top,
	Bottom,
}
//enemy/ally recognition
[Serializable]
public enum Recognition
{
	Auto,
	Enemy,
	Friend,
	Neutral,
}
//when to respawn enemies
[Serializable]
public enum RespawnIf
{
	/// <summary>
	/// Same conditions in the same order as SpawnIf, so each name maps to the same integer in both
	/// enums.
	/// </summary>
	AllCases,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	ItemFound,
	SpecificTime,
}
//shop phases
[Serializable]
public enum ShopPage
{
	Start,
	Buy,
	Sell,
}
//when to spawn enemies
[Serializable]
public enum SpawnIf
{
	AllCases,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	ItemFound,
	SpecificTime,
}
//cam targets
[Serializable]
public enum Target
{
    CameraAimTarget,
    CameraFixedTarget,
    CustomTarget,
    EnemyWeapon,
}
//trigger types
[Serializable]
public enum TriggerType
{
    /// <summary>
    /// Members without explicit values count from 0 in declaration order, so OnDamage is 3, and
    /// inserting a member shifts every later value.
    /// </summary>
    ActionKey,
    OnCollide,
    FromStart,
    OnDamage,
	OnDetonate,
	OnDisable,
	ItemFound,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,	
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	PlayerDetectedEnemy,
	OnSetActive,
	AllSpawnEnemiesKilled,
	OnQuestActivate,
	OnQuestComplete,
	OnStartQuestNumber,
	OnPlayerDeath,
	OnGamePaused,
	OnNextDayStarted,
}
//waypoint navigation
[Serializable]
public enum VehiclePathType
{
	/// <summary>
	/// Matches PathType member for member, so each name has the same integer in both.
	/// </summary>
	None,
	Internal,
	AStar,
}
//when game over menu
[Serializable]
public enum WhenGameOver
{
	RestartLevelMenu,
	GoToMainMenu,
}
