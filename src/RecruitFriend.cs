/*
 * Lets the player recruit FriendlyAI characters that their PlayerSpeech currently targets, up to
 * recruits at a time and optionally for a score price. Update ties the recruited group to the
 * current quest and spawns a touch marker over an eligible friend. It turns an Action press or a
 * touch on that marker into BeforeRecruit, which asks for confirmation or money before Recruit
 * changes the friend's follow distances and places it in Formation. ReleaseFriends undoes those
 * changes when the quest is Done, and TeleportFriends moves the group next to a target transform
 * after a staggered delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Recruit a Friend")]
public class RecruitFriend : MonoBehaviour
{
	public int recruits;

	public int price;

	public float recruitDistance;

	public float minDistanceToPlayer;

	public float maxDistanceToPlayer;

	public float playerLostDistance;

	public GameObject touchPrefab;

	public float touchObjOffsetY;

	public AudioClip[] recruitSound;

	public string[] dialogText;

	public bool useDialog;

	[HideInInspector]
	public List<FriendlyAI> recruitedFriends;

	[HideInInspector]
	public bool activated;

	private FriendlyAI friendlyAI;

	private Transform friend;

	private GameObject touchObject;

	public RecruitFriend()
	{
		this.recruits = 2;
		this.price = 1000;
		this.recruitDistance = 3f;
		this.minDistanceToPlayer = 4f;
		this.maxDistanceToPlayer = 10f;
		this.playerLostDistance = 60f;
		this.touchObjOffsetY = 2f;
		this.useDialog = true;
		this.recruitedFriends = new List<FriendlyAI>();
	}

	public virtual void Update()
	{
		Ray ray = default(Ray);
		RaycastHit raycastHit = default(RaycastHit);
		// Quest tracking only runs outside arcade mode and while a quest index is selected.
		if (!LevelStatus.gameStatus.arcadeMode && GameStatus.currQuestIndex >= 0)
		{
			int num = this.activated ? 1 : 0;
			if (num == 0 && recruitedFriends.Count > 0 && (LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated || LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Completed))
			{
				this.activated = true;
			}
			else if (num != 0 && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
			{
				ReleaseFriends();
			}
		}
		if (touchObject == null && LevelStatus.player.playerSpeech.friend != null && !AllFriendsRecruited())
		{
			// Goes on when the speech target is a different friend, or the same one at
			// recruitDistance or closer.
			if (LevelStatus.player.playerSpeech.friend != friend || !(LevelStatus.player.playerSpeech.friendDistance > recruitDistance))
			{
				friend = LevelStatus.player.playerSpeech.friend;
				friendlyAI = friend.root.GetComponent<FriendlyAI>();
				// A playerLostDistance equal to recruitDistance marks a friend not yet recruited.
				// Recruit changes it (to 60 with the defaults) and ReleaseFriends restores it, so
				// recruited friends are not offered again.
				if (friendlyAI != null && friendlyAI.aiAnim.hasWeapon && friendlyAI.playerLostDistance == recruitDistance)
				{
					if (touchPrefab != null)
					{
						// The marker is parented to the friend so it follows it; without a
						// touchPrefab, recruiting starts straight away.
						touchObject = Spawner.Spawn(touchPrefab, friend.root.position + new Vector3(0f, touchObjOffsetY, 0f), friend.root.rotation);
						touchObject.transform.parent = friend.root;
					}
					else
					{
						BeforeRecruit();
					}
				}
			}
		}
		else if (touchObject != null && (LevelStatus.player.playerSpeech.friend != friend || !(LevelStatus.player.playerSpeech.friendDistance <= recruitDistance)))
		{
			// The marker is removed once the speech target changes or moves beyond
			// recruitDistance.
			Spawner.Destroy(touchObject);
		}
		if (!(touchObject == null))
		{
			if (Input.touchCount == 0)
			{
				if (Input.GetButtonDown("Action") || LevelStatus.player.action)
				{
					// The ray runs from the player toward the marker and counts only if the marker
					// itself is the first hit within recruitDistance.
					ray = new Ray(LevelStatus.player.playerTransform.position, touchObject.transform.position - LevelStatus.player.playerTransform.position);
					if (Physics.Raycast(ray, out raycastHit, recruitDistance) && raycastHit.transform == touchObject.transform)
					{
						BeforeRecruit();
					}
				}
			}
			else
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					// With touches, each touch that began this frame casts from the main camera
					// through its screen point.
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
						if (Physics.Raycast(ray, out raycastHit, recruitDistance) && raycastHit.collider == touchObject.GetComponent<Collider>())
						{
							BeforeRecruit();
						}
					}
				}
			}
		}
	}

	public virtual bool AllFriendsRecruited()
	{
		// Entries for destroyed friends are removed before counting, so losing a recruit frees a
		// slot.
		for (int i = 0; i < recruitedFriends.Count; i++)
		{
			if (recruitedFriends[i] == null)
			{
				recruitedFriends.RemoveAt(i);
			}
		}
		return recruitedFriends.Count >= recruits;
	}

	public virtual void BeforeRecruit()
	{
		if (price > 0)
		{
			// With price 1000, a levelScore of 900 only shows the not-enough-money text, while
			// 1000 or more opens the dialog, which is given this object and the name Recruit.
			if (GameStatus.levelScore - price >= 0)
			{
				LevelStatus.pauseMenu.Dialog("Recruit a Friend", dialogText, "Recruit", gameObject);
			}
			else
			{
				LevelStatus.player.InfoText("Recruit price is " + price + ". Not enough money!");
			}
		}
		else if (useDialog)
		{
			LevelStatus.pauseMenu.Dialog("Recruit a Friend", dialogText, "Recruit", gameObject);
		}
		else
		{
			Recruit();
		}
	}

	public virtual void Recruit()
	{
		if (touchObject != null)
		{
			Spawner.Destroy(touchObject);
		}
		// The eligibility test from Update is repeated here, as time may pass between
		// BeforeRecruit and this call.
		if (!(friendlyAI == null) && friendlyAI.aiAnim.hasWeapon && !(friendlyAI.playerLostDistance != recruitDistance))
		{
			if (price > 0)
			{
				GameStatus.levelScore -= price;
			}
			recruitedFriends.Add(friendlyAI);
			friendlyAI.isRecruit = true;
			friendlyAI.playerDetection = true;
			// The friend's lookFrom is added to the player's detected friends.
			LevelStatus.player.playerSpeech.detectedFriends.Add(friendlyAI.lookFrom);
			friendlyAI.minDistanceToPlayer = minDistanceToPlayer;
			friendlyAI.maxDistanceToPlayer = maxDistanceToPlayer;
			friendlyAI.playerLostDistance = playerLostDistance;
			Formation();
			if (recruitSound.Length != 0)
			{
				StartCoroutine(LevelStatus.player.playerSpeech.MaySpeak(recruitSound, 0.3f));
			}
			LevelStatus.player.InfoText("Friend recruited");
		}
	}

	public virtual void Formation()
	{
		// Slots alternate right and left behind the player, each pair 1.5 units farther back and
		// out: 0 at (1.5, 0, -1.5), 1 at (-1.5, 0, -1.5), up to 5 at (-4.5, 0, -4.5). Friends at
		// index 6 or more keep their previous offset.
		for (int i = 0; i < recruitedFriends.Count; i++)
		{
			if (!(recruitedFriends[i] == null))
			{
				if (i == 0)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(1.5f, 0f, -1.5f);
				}
				else if (i == 1)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(-1.5f, 0f, -1.5f);
				}
				else if (i == 2)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(3f, 0f, -3f);
				}
				else if (i == 3)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(-3f, 0f, -3f);
				}
				else if (i == 4)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(4.5f, 0f, -4.5f);
				}
				else if (i == 5)
				{
					recruitedFriends[i].offsetFromPlayer = new Vector3(-4.5f, 0f, -4.5f);
				}
			}
		}
	}

	public virtual void ReleaseFriends()
	{
		for (int i = 0; i < recruitedFriends.Count; i++)
		{
			if (!(recruitedFriends[i] == null))
			{
				recruitedFriends[i].commandMove = false;
				recruitedFriends[i].commandMoveReached = false;
				recruitedFriends[i].commandCease = false;
				recruitedFriends[i].idle = false;
				recruitedFriends[i].isRecruit = false;
				// Setting all three distances back to recruitDistance makes the friend eligible
				// for recruiting again.
				recruitedFriends[i].minDistanceToPlayer = recruitDistance;
				recruitedFriends[i].maxDistanceToPlayer = recruitDistance;
				recruitedFriends[i].playerLostDistance = recruitDistance;
			}
		}
		recruitedFriends.Clear();
		this.activated = false;
	}

	public virtual void TeleportFriends(Vector3 pos, Transform newPos, List<FriendlyAI> ai, GameObject e, AudioClip s)
	{
		for (int i = 0; i < ai.Count; i++)
		{
			if (!(ai[i] == null))
			{
				// The list index is passed on so each friend waits one second longer than the one
				// before it.
				StartCoroutine(TeleportFriend(pos, newPos, ai[i], i, e, s));
			}
		}
	}

	public virtual IEnumerator TeleportFriend(Vector3 pos, Transform newPos, FriendlyAI ai, int i, GameObject e, AudioClip s)
	{
		CharacterController controller = ai.GetComponent<CharacterController>();
		NavMeshAgent agent = ai.GetComponent<NavMeshAgent>();
		Transform trans = ai.transform;
		// Waits about as long as running the distance would take, plus i + 1 seconds: 12 units at
		// runSpeed 6 gives 3 s for index 0 and 4 s for index 1.
		float moveTime = Vector3.Distance(pos, trans.position) / ai.aiAnim.aiMovement.runSpeed + i + 1f;
		float time = 0f;
		while (time < moveTime)
		{
			time += Time.deltaTime;
			yield return null;
		}
		// The friend may have been destroyed during the wait.
		if (!(ai == null))
		{
			controller.detectCollisions = false;
			controller.enabled = false;
			agent.enabled = false;
			// Controller and agent stay off while the position is written directly and until the
			// next fixed step; the target is offsetFromPlayer in newPos's local space.
			trans.position = newPos.TransformPoint(ai.offsetFromPlayer);
			if (e != null)
			{
				Spawner.Spawn(e, trans.position, trans.rotation);
			}
			if (s != null)
			{
				LevelStatus.PlayAudioClip(s, 1f, 1f, trans.position, 1f);
			}
			yield return new WaitForFixedUpdate();
			controller.enabled = true;
			agent.enabled = true;
			controller.detectCollisions = true;
		}
	}

	public virtual void Main()
	{
	}
}
