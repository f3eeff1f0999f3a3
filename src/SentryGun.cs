/*
 * Drives a two-axis turret each frame. It picks the nearest visible candidate among the level's
 * player object and objects tagged "Friend", then steps the horizontal pivot around its up axis
 * and the vertical pivot around its right axis toward that target at fixed speeds, clamping the
 * tilt. While the barrel points within shootAngleDistance degrees and busy is false, it alternates
 * bursts and pauses timed against Time.time, jitters the aim and broadcasts "Fire" during a burst.
 * Reloading, GunIsEmpty, Disable and DelayedDetonate set busy or startDetonate to pause firing or
 * stop tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/SentryGun")]
public class SentryGun : MonoBehaviour
{
    public float attackRange = 50f;
    public float shootAngleDistance = 5f;
    public float inaccuracy = 10f;
    public float burstIntervalMin = 0.5f;
    public float burstIntervalMax = 2f;
    public float burstTimeMin = 0.5f;
    public float burstTimeMax = 1.5f;

    public Transform target;
    public Vector3 targetOffset = Vector3.zero;

    public Transform hRotationObject;
    public Transform vRotationObject;
    public float minTilt = -60;
    public float maxTilt = 45;
    public float tiltSpeed = 20f;
    public float rotationSpeed = 20f;

    public Transform lookFrom;
    public LayerMask lookFromLayerMask = -1;
    public AudioClip detectionSound;

    public bool oneTimeDetection = false;

    /// <summary>
    /// burstTimer is when the current burst ends and shootTimer is when the next burst may start;
    /// both begin at -1, so the first aligned frame schedules a burst at once.
    /// </summary>
    private float burstTimer = -1;
    private float shootTimer = -1;

    /// <summary>
    /// This is the vertical pivot's local yaw at Awake; Update eases back to it so the yaw jitter
    /// from firing does not build up.
    /// </summary>
    private float vOriginalAngle;

    /// <summary>
    /// This keeps the detection sound to once per sighting; it is cleared on losing sight unless
    /// oneTimeDetection is set.
    /// </summary>
    private bool wasDetected = false;
    /// <summary>
    /// No code in this class clears this flag, so once it is set the turret stops tracking and
    /// firing for good.
    /// </summary>
    private bool startDetonate = false;
    private bool busy = false;

    public virtual void Awake()
    {
        vOriginalAngle = vRotationObject.localRotation.eulerAngles.y;
    }

    public virtual void Update()
    {
        // When nobody is visible the previous target is kept, and the checks below decide whether
        // it is still tracked.
        if (FindClosest() != null)
            target = FindClosest().transform;

        if (target == null || !target.gameObject.activeInHierarchy)
            return;

        if (startDetonate == false && CanSeeTarget(target, attackRange))
        {
            if (detectionSound != null && !wasDetected)
            {
                GetComponent<AudioSource>().clip = detectionSound;
                GetComponent<AudioSource>().Play();

                wasDetected = true;
            }

            Vector3 adjustedPosition = target.position + targetOffset;
            Vector3 toTarget = adjustedPosition - hRotationObject.position;
            // The step limit is how far the target lies off the pivot's forward-up plane; a target
            // straight ahead gives Angle 90 and limit 0, so the turret does not turn.
            float limit = Mathf.Abs(90 - Vector3.Angle(toTarget, hRotationObject.right));
            // The cross product dotted with up is positive when the target is to the right, which
            // is a positive yaw in Unity; at 20 deg/s and a 0.02 s frame the step is 0.4 degrees,
            // capped by limit.
            float dir = Mathf.Clamp(rotationSpeed * Time.deltaTime * Mathf.Sign(Vector3.Dot(Vector3.Cross(hRotationObject.forward, toTarget), hRotationObject.up)), -limit, limit);
            hRotationObject.localRotation = Quaternion.Euler(hRotationObject.localRotation.eulerAngles.x, hRotationObject.localRotation.eulerAngles.y + dir, hRotationObject.localRotation.eulerAngles.z);

            toTarget = adjustedPosition - vRotationObject.position;
            limit = Mathf.Abs(90 - Vector3.Angle(toTarget, vRotationObject.up));
            // The sign is positive when the target is below, and a positive x rotation pitches the
            // barrel down.
            dir = Mathf.Clamp(tiltSpeed * Time.deltaTime * Mathf.Sign(Vector3.Dot(Vector3.Cross(vRotationObject.forward, toTarget), vRotationObject.right)), -limit, limit);
            vRotationObject.localRotation = Quaternion.Euler(vRotationObject.localRotation.eulerAngles.x + dir, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);

            // eulerAngles.x lies in 0..360, so an upward tilt shows as 360 minus its size; with
            // minTilt -60 (300), values between 180 and 300 are beyond the upward limit and are
            // snapped to it.
            if (vRotationObject.localRotation.eulerAngles.x > 180 && vRotationObject.localRotation.eulerAngles.x < Mathf.Repeat(minTilt, 360))
                vRotationObject.localRotation = Quaternion.Euler(minTilt, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);

            if (vRotationObject.localRotation.eulerAngles.x < 180 && vRotationObject.localRotation.eulerAngles.x > Mathf.Repeat(maxTilt, 360))
                vRotationObject.localRotation = Quaternion.Euler(maxTilt, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);

            Vector3 forward = vRotationObject.TransformDirection(Vector3.forward);
            // toTarget here is measured from the vertical pivot, as reassigned above.
            if (Vector3.Angle(forward, toTarget) < shootAngleDistance && busy == false)
            {
                if (burstTimer > Time.time)
                {
                    // The random factor times inaccuracy gives each axis up to ±2 degrees per
                    // frame when inaccuracy is 10.
                    float tempValue = vRotationObject.localRotation.eulerAngles.x + UnityEngine.Random.Range(-0.2f, 0.2f) * inaccuracy;
                    vRotationObject.localRotation = Quaternion.Euler(tempValue, vRotationObject.localRotation.eulerAngles.y, vRotationObject.localRotation.eulerAngles.z);

                    tempValue = vRotationObject.localRotation.eulerAngles.y + UnityEngine.Random.Range(-0.2f, 0.2f) * inaccuracy;
                    vRotationObject.localRotation = Quaternion.Euler(vRotationObject.localRotation.eulerAngles.x, tempValue, vRotationObject.localRotation.eulerAngles.z);

                    BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
                }
                else if (shootTimer < Time.time)
                {
                    // At time 10, a 1.0 s burst and a 1.5 s interval give burstTimer 11 and
                    // shootTimer 12.5, so the gun fires until 11 and then waits until 12.5.
                    burstTimer = Time.time + UnityEngine.Random.Range(burstTimeMin, burstTimeMax);
                    shootTimer = burstTimer + UnityEngine.Random.Range(burstIntervalMin, burstIntervalMax);
                }
            }

            // Left-right aim belongs to the horizontal pivot, so the vertical pivot's yaw is
            // lerped back by a fraction dt*tiltSpeed of the gap each frame, about 0.32 at 20 and
            // 0.016 s.
            float tempAngle = Mathf.LerpAngle(vRotationObject.localRotation.eulerAngles.y, vOriginalAngle, Time.deltaTime * tiltSpeed);
            vRotationObject.localRotation = Quaternion.Euler(vRotationObject.localRotation.eulerAngles.x, tempAngle, vRotationObject.localRotation.eulerAngles.z);
        }
        else
        {
            if (!oneTimeDetection)
                wasDetected = false;
        }
    }

    /// <summary>
    /// This must run through StartCoroutine. It blocks firing for reloadTime seconds while tracking
    /// continues.
    /// </summary>
    public virtual IEnumerator Reloading(float reloadTime)
    {
        busy = true;
        yield return new WaitForSeconds(reloadTime);
        busy = false;
    }

    /// <summary>
    /// Nothing but the end of Reloading clears busy in this class.
    /// </summary>
    public virtual void GunIsEmpty()
    {
        busy = true;
    }

    public virtual void Disable()
    {
        startDetonate = true;
    }

    public virtual void DelayedDetonate()
    {
        startDetonate = true;
    }

    /// <summary>
    /// Squared distances avoid square roots. The raycast in CanSeeTarget runs only for a candidate
    /// nearer than the best so far. The method returns null when none is in range and visible.
    /// </summary>
    public virtual GameObject FindClosest()
    {
        List<GameObject> objectlist = new List<GameObject>();
        
        if (LevelStatus.player != null)
        {
            objectlist.Add(LevelStatus.player.playerObject);
        }

        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Friend");
        foreach (GameObject go in gameObjects)
            objectlist.Add(go);

        GameObject closestObject = null;
        float closestDifference = Mathf.Infinity;
        Vector3 position = this.transform.position;
        for (int i = 0; i < objectlist.Count; i++)
        {
            Vector3 difference = objectlist[i].transform.position - position;
            float curDistance = difference.sqrMagnitude;

            if (curDistance < closestDifference)
            {
                if (CanSeeTarget(objectlist[i].transform, attackRange))
                {
                    closestObject = objectlist[i];
                    closestDifference = curDistance;
                }
            }
        }

        return closestObject;
    }

    /// <summary>
    /// The parameter hides the target field. The range is measured from vRotationObject but the
    /// line of sight from lookFrom.
    /// </summary>
    public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
    {
        if (target == null || !target.gameObject.activeInHierarchy)
            return false;

        Vector3 adjustedPosition = target.position + targetOffset;

        if (Vector3.Distance(vRotationObject.position, adjustedPosition) > distanceToTarget)
            return false;

        RaycastHit objectHit = new RaycastHit();
        // Sight holds only when the first collider on the masked linecast resolves to the target's
        // own transform; anything in between counts as blocking.
        return (Physics.Linecast(lookFrom.position, adjustedPosition, out objectHit, lookFromLayerMask.value) && objectHit.transform == target);
    } 
}
