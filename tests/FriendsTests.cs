/*
 * Recruits a friendly AI through the player's RecruitFriend dialog and checks what the friend does
 * afterwards: following, moving on command, ceasing fire, shooting an enemy and setting off a
 * DesuredAITrigger. Level starts the level, gives the player RecruitFriend with a one-line dialog,
 * and places the friend. Recruit then supplies the money, waits for the dialog and presses Ok. The
 * fields friend, recruit and player are filled by Level, so every test calls it first.
 * GameStatus.levelScore serves as the money, and the tests set it before the recruit check runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelKit;

// Job 25: friends. A third-person level (host Scenes), a friend built as a designer would: controller,
// motor, AI animation, a rifle, eyes tagged Friend, FriendlyAI; RecruitFriend on the player.
public class FriendsTests : EngineTest
{
	FriendlyAI friend;
	RecruitFriend recruit;
	Player player;

	void Level(Vector3 friendAt)
	{
		player = Play();
		Engine.Build(() => {
			recruit = player.recruitFriend = player.gameObject.AddComponent<RecruitFriend>();
			recruit.dialogText = new[] { "Join me?" };
			friend = Friend(friendAt);
		});
	}

	static FriendlyAI Friend(Vector3 pos)
	{
		var root = Go("John", null, pos);
		var cc = root.AddComponent<CharacterController>(); cc.height = 1.8f; cc.radius = 0.35f; cc.center = new Vector3(0, 0.9f, 0);
		root.AddComponent<CharacterMotor>();
		root.AddComponent<AudioSource>();
		// The friend's only clip is named the same as the locomotionAnim set on AIAnims below.
		root.AddComponent<Animation>().AddClip(new AnimationClip { name = "locomotion", length = 1 }, "locomotion");
		root.AddComponent<LegAnimator>();
		root.AddComponent<CharacterDamage>().isEnemy = false;
		var rifle = Go("Rifle", root.transform, new Vector3(0.2f, 1.4f, 0.4f));
		rifle.AddComponent<AudioSource>();
		// The bullet array is empty; the fight test only watches bulletsLeft fall from 30.
		var gun = rifle.AddComponent<UniversalGun>(); gun.bullet = new GameObject[0]; gun.bulletsLeft = 30;
		root.AddComponent<AIWeapons>().weapons = new[] { rifle };
		root.AddComponent<AIAnimation>().aiAnims = new[] { new AIAnims { locomotionAnim = "locomotion" } };
		var eyes = Go("Eyes", root.transform, new Vector3(0, 1.6f, 0));
		// The Friend tag and the trigger sphere go on the eyes, not on the root object.
		eyes.tag = "Friend";
		var head = eyes.AddComponent<SphereCollider>(); head.radius = 0.5f; head.isTrigger = true;
		var f = root.AddComponent<FriendlyAI>();
		f.lookFrom = eyes.transform;
		// Free to recruit: all three distances equal the recruit distance (3).
		f.minDistanceToPlayer = f.maxDistanceToPlayer = f.playerLostDistance = 3;
		return f;
	}

	void Recruit()
	{
		// 1500 is above the price of 1000 given in the no-money message, and a successful recruit
		// leaves 500.
		GameStatus.levelScore = 1500;
		// Half a second lets the recruit check open the dialog before Ok is pressed.
		Engine.Run(0.5f);
		GUI.Press("Ok");
		Engine.Step(2);
	}

	[Fact]
	public void RecruitedForMoneyThroughTheDialogAndFollows()
	{
		Level(new Vector3(0, 0, 2));
		// The player is first given half a second with no money set, and the score is set only
		// afterwards.
		Engine.Run(0.5f);
		GameStatus.levelScore = 1500;
		Engine.Run(0.5f);
		Assert.Contains(GUI.drawn, r => r.kind == "Label" && r.text == "Join me?");
		GUI.Press("Ok");
		Engine.Step(2);
		Assert.Equal(new[] { friend }, recruit.recruitedFriends);
		Assert.Equal(500, GameStatus.levelScore);
		// Once the friend is recruited, playerLostDistance rises from the 3 set in Friend to 60.
		Assert.Equal(60, friend.playerLostDistance);
		// The player is moved 12 away, and after five seconds the friend should be following at a
		// distance of 2 to 4.5.
		player.transform.position = new Vector3(12, 0, 2);
		Engine.Run(5);
		float d = Vector3.Distance(friend.transform.position, player.transform.position);
		Assert.InRange(d, 2f, 4.5f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithoutTheMoneyNoDialogAndNoRecruit()
	{
		Level(new Vector3(0, 0, 2));
		// 999 is one short of the 1000 price, so the info text shows the refusal and no dialog
		// opens.
		GameStatus.levelScore = 999;
		Engine.Run(1);
		Assert.Equal("Recruit price is 1000. Not enough money!", player.playerGUI.infoTextGUI.text);
		Assert.DoesNotContain(GUI.drawn, r => r.text == "Join me?");
		Assert.Empty(recruit.recruitedFriends);
	}

	[Fact]
	public void MoveCommandSendsTheRecruitToTheClickedPoint()
	{
		Level(new Vector3(0, 0, 2));
		Recruit();
		// F1 is held for one frame and then released; the menu is drawn on the following frame.
		Input.SetKey(KeyCode.F1, true); Engine.Step(); Input.SetKey(KeyCode.F1, false);
		Engine.Step();
		Assert.Contains(GUI.drawn, r => r.text == "Cease Fire");
		GUI.Press("Move to ...");
		Engine.Step(3);
		// The click lands 70 percent across and 30 percent up the screen. The test requires the
		// resulting goal to be more than 2 from the friend, and the friend must be within 1.2 of
		// it after six seconds.
		Input.SetMousePosition(new Vector3(Screen.width * 0.7f, Screen.height * 0.3f, 0));
		Input.SetMouseButton(0, true); Engine.Step(); Input.SetMouseButton(0, false);
		Assert.True(friend.commandMove);
		Vector3 goal = friend.waypointPosition;
		Assert.True(Vector3.Distance(goal, friend.transform.position) > 2);
		Engine.Run(6);
		Assert.InRange(Vector3.Distance(goal, friend.transform.position), 0f, 1.2f);
		// Cease fire from the same menu.
		Input.SetKey(KeyCode.F1, true); Engine.Step(); Input.SetKey(KeyCode.F1, false);
		Engine.Step();
		GUI.Press("Cease Fire");
		Engine.Step(2);
		Assert.True(friend.commandCease);
	}

	[Fact]
	public void FightsAnEnemyInSight()
	{
		Level(new Vector3(5, 0, 0));
		Engine.Build(() => {
			// The bandit has only the Enemy tag and a collider, with no damage or AI, so it is a
			// target that cannot fight back, 15 straight ahead of the friend at x = 5.
			var enemy = Go("Bandit", null, new Vector3(5, 0, 15));
			enemy.tag = "Enemy";
			var c = enemy.AddComponent<CapsuleCollider>(); c.radius = 0.4f; c.height = 1.8f; c.center = new Vector3(0, 0.9f, 0);
		});
		var gun = friend.GetComponentInChildren<UniversalGun>();
		Engine.Run(5);
		Assert.True(gun.bulletsLeft < 30);
	}

	[Fact]
	public void DesuredAITriggerActsWhenTheSpawnedFriendEnters()
	{
		Level(new Vector3(0, 0, 2));
		GameObject gate = null;
		Engine.Build(() => {
			var spawner = Go("FriendSpawn", null, Vector3.zero).AddComponent<EnemyRespawn>();
			// The spawner is disabled and lists the friend in arr; the trigger refers to it by the
			// name FriendSpawn.
			spawner.enabled = false;
			spawner.arr.Add(friend.gameObject);
			// The gate starts inactive; the Trigger's SetActive action is what should switch it
			// on.
			gate = Go("Gate", null, new Vector3(20, 0, 0)); gate.SetActive(false);
			var action = Go("OpenGate", null, new Vector3(20, 0, 20)).AddComponent<Trigger>();
			action.actionType = ActionType.SetActive; action.actionObject = gate;
			// A low zone on the path, under the friend's line of sight to the player.
			var zone = Go("Zone", null, new Vector3(6, 0.25f, 2)).AddComponent<BoxCollider>();
			// The zone spans x from 5.5 to 6.5 and rises only 0.5 from the ground, across the
			// friend's way to the player at x = 12.
			zone.isTrigger = true; zone.size = new Vector3(1, 0.5f, 4);
			var t = zone.gameObject.AddComponent<DesuredAITrigger>();
			t.respawnPath = "FriendSpawn"; t.actionObject = action.gameObject;
		});
		Recruit();
		player.transform.position = new Vector3(12, 0, 2);
		Engine.Run(5);
		// An x above 7 means the friend has walked through the zone.
		Assert.True(friend.transform.position.x > 7);
		Assert.True(gate.activeSelf);
	}
}
