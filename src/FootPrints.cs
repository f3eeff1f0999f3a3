using UnityEngine;
using System;
using System.Collections;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints")]
public class FootPrints : MonoBehaviour
{
    public AudioSource footAudioSource; //Reference to an Audio Source.
    public AudioSource runAudioSource; //Reference to an Audio Source.
    public bool alternative;
    public AudioClip[] runSounds; //Array to store audio clips for character sounds during running.
    public float minRunSpeed = 2; //Minimum speed for running footsteps.
    public AudioClip[] dirtSteps; //Array to store audio clip for footsteps on dirt.
    public AudioClip[] concreteSteps; //Array to store audio clip for footsteps on concrete.
    public AudioClip[] woodSteps; //Array to store audio clip for footsteps on wood.
    public AudioClip[] metalSteps; //Array to store audio clip for footsteps on metal.

    public LayerMask soundLayers; //Layermask with layers for raycasting.
    public int numberOfFootprints = 6; //Number of foot prints that will be triggered.
    public GameObject bloodFootprintL; //Gameobject used for left foot bloodprint
    public GameObject bloodFootprintR; //Gameobject used for right foot bloodprint
    public GameObject waterFootprintL; //Gameobject used for left foot waterprint
    public GameObject waterFootprintR; //Gameobject used for right foot waterprint
    public Vector3 footprintLOffset = Vector3.zero;
    public Vector3 footprintROffset = Vector3.zero;
    public LayerMask footprintLayers; //Layermask to check for allowed terrain, for placing prints.
    [HideInInspector]
    public bool inWater; //Property for character status.
    [HideInInspector]
    public bool underWater; //Property for character status.

    [HideInInspector]
    public Transform leftFoot; //Reference to left foot ankle transform.
    [HideInInspector]
    public Transform rightFoot; //Reference to right foot ankle transform.

    private CharacterController controller; //Reference to CharacterController component.
    private LegController lc; //Reference to LegController script.
    private LegAnimator la; //Reference to LegAnimator script.
    private float velocityMagnitude; //Current speed.
    private float distance = 0.5f; //Distance to check for placing prints.
    private int numberL; //Current number of left prints counted.
    private int numberR; //Current number of right rpints counted.
    private int stepNrL = 0; //Current step number for left leg.
    private int stepNrR = 0; //Current step number for right leg.
    private bool blood; //Character bleeding
    private bool water; //Character walking through water
    private string cTag; //Current tag for ground texture system.
    private float footVol = 1f; //Volume logic.

    public virtual void OnEnable()
    {
        if (alternative) StartCoroutine(PrintsTrigger("sounds"));
    }

    public virtual void Start()
    {
        controller = GetComponent<CharacterController>();
        lc = GetComponent<LegController>();
        la = GetComponent<LegAnimator>();

        if (lc != null)
        {
            for (int i = 0; i < lc.legs.Length; i++)
            {
                if (i == 0) leftFoot = lc.legs[i].ankle;
                if (i == 1) rightFoot = lc.legs[i].ankle;
            }
        }
    }

    public virtual void Update()
    {
        velocityMagnitude = controller.velocity.magnitude;
        if (la == null) return;

        for (int i = 0; i < la.legs.Length; i++)
        {
            // A step is handled once the leg's step counter is one ahead of the last one seen;
            // incrementing here keeps each step from being handled twice.
            if (i == 0 && stepNrL == la.legStates[i].stepNr - 1)
            {
                if (alternative) PlaySounds();
                // Prints are placed only while a countdown set by PrintsTrigger is above zero.
                if (numberL > 0) FootPrint(leftFoot);
                stepNrL++;
            }
            
            if (i == 1 && stepNrR == la.legStates[i].stepNr - 1)
            {
                if (alternative) PlaySounds();
                if (numberR > 0) FootPrint(rightFoot);
                stepNrR++;
            }
        }
    }

    //Adding event component on body
    public virtual void OnFootStrike()
    {
        if (alternative) return;
        PlaySounds();
    }

    //Function to play walking or running sounds.
    public virtual void PlaySounds()
    {
        if (velocityMagnitude >= 0.01f)
        {
            // Volume rises with speed and is clamped to 0..1, e.g. speed 2 gives 0.1 + 0.6 = 0.7,
            // and speeds of 3 or more give full volume.
            footVol = Mathf.Clamp01(0.1f + (velocityMagnitude * 0.3f));
            // Footsteps are muted in or under water, but the running sound still plays while
            // wading.
            if (footAudioSource != null && !inWater && !underWater) footAudioSource.PlayOneShot(GetAudio(), footVol); //Play footstep sounds.
            if (runAudioSource != null && runSounds.Length != 0 && velocityMagnitude >= minRunSpeed && !underWater) runAudioSource.PlayOneShot(runSounds[UnityEngine.Random.Range(0, runSounds.Length)], runAudioSource.volume); //Play running sound.
        }
    }

    //Function to get footstep sound.
    public virtual AudioClip GetAudio()
    {
        AudioClip selectedAudio = null;
        RaycastHit soundHit = new RaycastHit();

        // The ray starts half a unit above the origin so a ground collider level with the feet is
        // still hit.
        if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), -Vector3.up, out soundHit, Mathf.Infinity, soundLayers))
        {
            // When nothing is hit, cTag keeps the previous surface, so the last known ground sound
            // is reused.
            cTag = soundHit.collider.tag;
        }

        // Sand reuses the dirt clips, and any other tag falls back to dirt; with no dirt clips
        // this returns null.
        if (metalSteps.Length != 0 && cTag == "Metal") selectedAudio = metalSteps[UnityEngine.Random.Range(0, metalSteps.Length)];
        else if (woodSteps.Length != 0 && cTag == "Wood") selectedAudio = woodSteps[UnityEngine.Random.Range(0, woodSteps.Length)];
        else if (concreteSteps.Length != 0 && cTag == "Concrete") selectedAudio = concreteSteps[UnityEngine.Random.Range(0, concreteSteps.Length)];
        else if (dirtSteps.Length != 0 && cTag == "Dirt") selectedAudio = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];
        else if (dirtSteps.Length != 0 && cTag == "Sand") selectedAudio = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];
        else if (dirtSteps.Length != 0) selectedAudio = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];

        return selectedAudio;
    }

    //Function to start prints loop.
    public virtual IEnumerator PrintsTrigger(string com)
    {
        if (com == "sounds")
        {
            // Yields once, so the step counters below are read on a later frame.
            yield return Time.timeSinceLevelLoad > 0;
        }
        else
        {
            // Both feet get the same countdown, so one trail leaves up to numberOfFootprints
            // prints per foot.
            numberL = numberOfFootprints;
            numberR = numberL;
        }

        if (la != null)
        {
            // Syncing the counters to the current step stops the Update check from firing on steps
            // taken before this trigger.
            for (int leg = 0; leg < la.legs.Length; leg++)
            {
                if (leg == 0) stepNrL = la.legStates[leg].stepNr;
                if (leg == 1) stepNrR = la.legStates[leg].stepNr;
            }
        }

        // "sounds" sets both flags false, so the OnEnable call never starts a trail itself.
        blood = com == "blood";
        water = com == "water";
    }

    //Function to print blood or water
    public virtual void FootPrint(Transform from)
    {
        // Runs only in blood or water mode, out of water, and when both prints for that mode are
        // assigned.
        if (!(!blood && !water) && !inWater && !underWater &&
           !(blood && (bloodFootprintL == null || bloodFootprintR == null)) &&
           !(water && (waterFootprintL == null || waterFootprintR == null)))
        {

            Vector3 pPos = Vector3.zero;

            // Any transform that is not leftFoot is treated as the right foot.
            if (from == leftFoot) pPos = leftFoot.position + footprintLOffset;
            else pPos = rightFoot.position + footprintROffset;

            RaycastHit fpHit = new RaycastHit();

            // Only ground within 0.5 units below the offset foot position is marked.
            if (Physics.Raycast(pPos, -Vector3.up, out fpHit, distance, footprintLayers.value))
            {
                // Tilts the print to lie flat on the hit surface.
                Quaternion newRot = Quaternion.FromToRotation(Vector3.up, fpHit.normal);

                Vector3 flForward = Vector3.zero;

                // The ankle's local up axis is taken as the direction the foot points.
                if (from == leftFoot) flForward = leftFoot.TransformDirection(Vector3.up);
                else flForward = rightFoot.TransformDirection(Vector3.up);

                GameObject footToSpawn = null;

                if (blood) footToSpawn = Spawner.Spawn(from == leftFoot ? bloodFootprintL : bloodFootprintR, fpHit.point, newRot);
                else if (water) footToSpawn = Spawner.Spawn(from == leftFoot ? waterFootprintL : waterFootprintR, fpHit.point, newRot);

                float angle = Vector3.Angle(footToSpawn.transform.forward, flForward);

                // The dot product gives the side the foot points to, so the rotation turns the
                // print to match the foot.
                if (Vector3.Dot(footToSpawn.transform.right.normalized, flForward.normalized) < 0) footToSpawn.transform.Rotate(0, 180 - angle, 0);
                else footToSpawn.transform.Rotate(0, 180 + angle, 0);
            }

            // A step counts against the budget even when the ray misses, so the trail always ends
            // after a fixed number of steps.
            if (from == leftFoot) numberL--;
            else numberR--;

            // Both feet must run out before the mode clears; one foot reaching zero only stops its
            // own prints.
            if (numberL <= 0 && numberR <= 0)
            {
                blood = false;
                water = false;
            }
        }
    }
}
