/*
 * Scales the object once, by timer: after delayBeforeBegin seconds it grows from its starting scale
 * to scale times that over scaleUpTime, stays so for remainScaled, then shrinks back over
 * scaleDownTime.
 */
using UnityEngine;

[System.Serializable]
public class scaleThisTimed : MonoBehaviour {

public float scale;
public float delayBeforeBegin;
public float scaleUpTime;
public float remainScaled;
public float scaleDownTime;

private Vector3 startScale;
private float timer;

void Start () {
    startScale = transform.localScale;
}

// Update is called once per frame
void Update () {
    //the share of the way up less the share of the way back down gives the scale between 1 and scale
    timer += Time.deltaTime;
    float up = Mathf.Clamp01((timer - delayBeforeBegin) / scaleUpTime);
    float down = Mathf.Clamp01((timer - delayBeforeBegin - scaleUpTime - remainScaled) / scaleDownTime);
    transform.localScale = startScale * Mathf.Lerp(1, scale, up - down);
    }
}
