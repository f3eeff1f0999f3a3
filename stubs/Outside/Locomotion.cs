// Stand-in for the outside locomotion system (LegController, LegAnimator): a small stand-in, not the real package.
// It places no feet; it only counts each leg's steps from the distance the character travels.
using UnityEngine;

[System.Serializable]
public class LegInfo
{
	public Transform ankle;
}

public class LegState
{
	public int stepNr;	// steps this leg has taken since the animator started
}

[AddComponentMenu("Locomotion/Leg Controller")]
public class LegController : MonoBehaviour
{
	public LegInfo[] legs = new LegInfo[0];
	public float strideLength = 1.2f;	// horizontal travel between two steps of the same leg
}

[AddComponentMenu("Locomotion/Leg Animator")]
public class LegAnimator : MonoBehaviour
{
	public bool startAutomatically = true;

	LegController legC;
	LegState[] states = new LegState[0];
	bool started;
	Vector3 lastPosition;
	float travelled;

	public LegInfo[] legs { get { return legC != null ? legC.legs : new LegInfo[0]; } }

	public LegState[] legStates
	{
		get
		{
			if (states.Length != legs.Length)
			{
				states = new LegState[legs.Length];
				for (int i = 0; i < states.Length; i++) states[i] = new LegState();
			}
			return states;
		}
	}

	void Awake()
	{
		legC = GetComponent<LegController>();
	}

	void LateUpdate()
	{
		if (!started)
		{
			if (!startAutomatically) return;
			started = true;
			lastPosition = transform.position;
		}
		Vector3 moved = transform.position - lastPosition;
		moved.y = 0;
		lastPosition = transform.position;
		LegState[] s = legStates;
		if (s.Length == 0 || legC.strideLength <= 0) return;
		// A jump of a whole stride in one frame is a teleport, not walking.
		if (moved.magnitude < legC.strideLength) travelled += moved.magnitude;
		// The legs take turns: one foot comes down every strideLength / legs of travel.
		int steps = (int)(travelled * s.Length / legC.strideLength);
		for (int i = 0; i < s.Length; i++) s[i].stepNr = (steps + s.Length - 1 - i) / s.Length;
	}
}
