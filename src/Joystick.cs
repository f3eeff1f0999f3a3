/*
 * An on-screen touch control on a GUITexture. Each frame it follows Input.touches: a touch that
 * begins inside the texture's screen rect takes it, moves it while it stays down, and lets it go
 * when it ends. A stick (Joystick) reads the finger against the rect's centre, a TouchPad against
 * where the finger came down; both give position -1..1 per axis, 0 when released. A Button sends
 * its message when pressed, a Swipe type when a finger swept across it that way. Taps that follow
 * each other within tapTimeDelta add up in tapCount, which drops to 0 once the finger is up and
 * the window has passed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Joystick")]
public class Joystick : MonoBehaviour
{
	public JoystickType joystickType = JoystickType.Joystick;
	public Texture touchedTexture;			// shown while a finger holds the control
	public float tapTimeDelta = 0.3f;		// longest pause between two taps that still count together
	public GameObject target;				// receives message (the ButtonController when empty)
	public string message = "";

	[HideInInspector]
	public GUITexture gui;
	[HideInInspector]
	public Vector2 position = Vector2.zero;
	[HideInInspector]
	public int tapCount = 0;

	private Rect touchZone;
	private int latchedFinger = -1;
	private Vector2 fingerStart;
	private float tapTimeWindow = 0;
	private Texture normalTexture;

	public void Start()
	{
		// Called again by GUIScaling after scaling, to take the new rect.
		gui = GetComponent<GUITexture>();
		if (gui != null)
			touchZone = gui.GetScreenRect();
	}

	public bool IsFingerDown()
	{
		return latchedFinger != -1;
	}

	public void ResetJoystick()
	{
		if (latchedFinger != -1 && touchedTexture != null && gui != null)
			gui.texture = normalTexture;
		latchedFinger = -1;
		position = Vector2.zero;
	}

	public void OnDisable()
	{
		ResetJoystick();
	}

	public void Update()
	{
		if (gui == null)
			return;
		bool held = false;
		foreach (Touch touch in Input.touches)
		{
			if (latchedFinger == -1 && touch.phase == TouchPhase.Began && touchZone.Contains(touch.position))
				Latch(touch);
			if (touch.fingerId != latchedFinger)
				continue;
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Swipe(touch.position - fingerStart);
				break;
			}
			held = true;
			Vector2 centre = joystickType == JoystickType.TouchPad ? fingerStart : touchZone.center;
			if (joystickType == JoystickType.Joystick || joystickType == JoystickType.TouchPad)
				position = new Vector2(Mathf.Clamp((touch.position.x - centre.x) / (touchZone.width * 0.5f), -1, 1),
					Mathf.Clamp((touch.position.y - centre.y) / (touchZone.height * 0.5f), -1, 1));
		}
		// A finger that ended, or vanished from the touches, lets the control go.
		if (!held)
			ResetJoystick();
		if (tapTimeWindow > 0)
			tapTimeWindow -= Time.deltaTime;
		else if (!held)
			tapCount = 0;
	}

	void Latch(Touch touch)
	{
		latchedFinger = touch.fingerId;
		fingerStart = touch.position;
		tapCount = Mathf.Max(tapTimeWindow > 0 ? tapCount + 1 : 1, touch.tapCount);
		tapTimeWindow = tapTimeDelta;
		if (touchedTexture != null)
		{
			normalTexture = gui.texture;
			gui.texture = touchedTexture;
		}
		if (joystickType == JoystickType.Button)
			Send();
	}

	void Swipe(Vector2 moved)
	{
		float minX = touchZone.width * 0.5f, minY = touchZone.height * 0.5f;
		if (joystickType == JoystickType.SwipeLeft && moved.x < -minX || joystickType == JoystickType.SwipeRight && moved.x > minX ||
			joystickType == JoystickType.SwipeDown && moved.y < -minY || joystickType == JoystickType.SwipeUp && moved.y > minY)
			Send();
	}

	void Send()
	{
		GameObject receiver = target != null ? target : (LevelStatus.buttonController != null ? LevelStatus.buttonController.gameObject : null);
		if (receiver != null && message != string.Empty)
			receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
