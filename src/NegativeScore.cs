/*
 * Serializable negative-score threshold and two messages, with a NonSerialized runtime counterpart
 * starting at zero.
 */
using UnityEngine;


[System.Serializable]
public class NegativeScore
{
	public int negativeScoreNeeded = 0;
    public string scoreInfoText = "Friend is down!";
    public string gameOverText = "Too many people died!";
    [System.NonSerialized]
    public int currNegativeScoreNeeded = 0;
}
