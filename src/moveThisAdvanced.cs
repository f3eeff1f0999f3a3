/*
 * Moves an object with a velocity that is randomized once, pushed by per-axis forces and scaled by
 * dampening, plus a separate world-space fall built up from gravity. Start randomizes speeds and
 * forces. Update then zeroes tiny speeds, adds force, dampens, moves locally, and finally applies
 * the accumulated gravity.
 */
using UnityEngine;

//example:
//translationSpeedY = -4
//translationSpeedYRnd = 4
//forceYRnd = 5

//this gives 1-8 initial y force, then 5 each second
//forceYRnd = 5
//gravity = -4
      
//this makes the object fall down fast after 1 second
//forceY = 1
//gravity = -4

//this slows gravity over time
//forceYRnd = 50
//forceY = -45
//gravity = 1

//this creates a fire-like thing
//forceX = 3
//forceY = 5
//forceXRnd = 4
//forceYRnd = 4
//translationSpeedX = 0.5
//translationSpeedY = -1
//gravity = 3
//dampening = 4

//this creates a smoke like effect (slow)
//forceY = 0.1
//forceYRnd = 0.5
//translationSpeedX = 1
//translationSpeedXRnd = 1
//translationSpeedY = 1.75
//translationSpeedYRnd = 0.5
//transationSpeedZ = 1
//translationSpeedZRnd = 1
//dampening = 0.5

//this creates a flash of something
//translationSpeedX = 1
//translationSpeedXRnd = 5
//translationSpeedY =1
//translationSpeedYRnd = 6
//translationSpeedZ = 1
//translationSpeedZRnd = 5
//forceXRnd = 1
//forceY = -0.25
//forceYRnd = -0.25
//forceZ = -0.25
//forceZRnd = 1
//gravity = -2
//dampening = 0.25

[System.Serializable]
public class moveThisAdvanced : MonoBehaviour {

public float translationSpeedX;
public float translationSpeedY = 1;
public float translationSpeedZ;
public float translationSpeedXRnd;
public float translationSpeedYRnd;
public float translationSpeedZRnd;

public float forceX;
public float forceY;
public float forceZ;
public float forceXRnd;
public float forceYRnd;
public float forceZRnd;

public float gravity = -10;
public float dampening = 1;
private float dampeningTargetAtNextSecond;
private float dampeningTime;
public float speedTreshold = 0.001f;
private float gravityAdd;

void Start()
{
   // Each random part is centred: adding value*rnd - rnd/2 shifts the base by up to half of rnd
   // either way, so forceYRnd 4 adds between -2 and 2.
   forceX += Random.value * forceXRnd - forceXRnd/2;
   forceY += Random.value * forceYRnd - forceYRnd/2;
   forceZ += Random.value * forceZRnd - forceZRnd/2;
   translationSpeedX += translationSpeedXRnd * Random.value - translationSpeedXRnd/2;
   translationSpeedY += translationSpeedYRnd * Random.value - translationSpeedYRnd/2;
   translationSpeedZ += translationSpeedZRnd * Random.value - translationSpeedZRnd/2;
}

// Update is called once per frame
void Update () {
    //this will move the attached gameObject
    if(Mathf.Abs(translationSpeedX) < speedTreshold) translationSpeedX = 0;
    if(Mathf.Abs(translationSpeedY) < speedTreshold) translationSpeedY = 0;
    if(Mathf.Abs(translationSpeedZ) < speedTreshold) translationSpeedZ = 0;
  
    // Force acts as an acceleration: forceY 5 adds 5 units per second to translationSpeedY over
    // each second.
    translationSpeedX += Time.deltaTime * forceX;
    translationSpeedY += Time.deltaTime * forceY;
    translationSpeedZ += Time.deltaTime * forceZ;
    
    // dampeningTime is this frame's share of a second, so over each second the speed is scaled by
    // roughly dampening. Lerp(a, a*d, t) equals a*(1+(d-1)t), so with dampening 0.5 and t 0.5 the
    // speed becomes 0.75 of itself.
    dampeningTime = Time.deltaTime;
    
    dampeningTargetAtNextSecond = translationSpeedX * dampening;
    translationSpeedX = Mathf.Lerp(translationSpeedX, dampeningTargetAtNextSecond, dampeningTime);
    
    dampeningTargetAtNextSecond = translationSpeedY * dampening;
    translationSpeedY = Mathf.Lerp(translationSpeedY, dampeningTargetAtNextSecond, dampeningTime);
    
    dampeningTargetAtNextSecond = translationSpeedZ * dampening;
    translationSpeedZ = Mathf.Lerp(translationSpeedZ, dampeningTargetAtNextSecond, dampeningTime);
    
    transform.Translate (new Vector3 (translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
    
    // gravityAdd accumulates like a falling speed, so gravity -4 gives a downward speed of 4 after
    // one second. The move is in world space, so the fall stays vertical whatever the object's
    // rotation.
    gravityAdd += gravity * Time.deltaTime;
    transform.Translate (new Vector3 (0, gravityAdd, 0) * Time.deltaTime, Space.World);
}
}
