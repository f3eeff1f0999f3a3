/*
 * Holds a scale amount and four timing values as inspector fields.
 */
using UnityEngine;

[System.Serializable]
public class scaleThisTimed : MonoBehaviour {

public float scale;
public float delayBeforeBegin;
public float scaleUpTime;
public float remainScaled;
public float scaleDownTime;

// Update is called once per frame
void Update () {
    }
}
