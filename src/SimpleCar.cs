/*
 * Turns a rigidbody into a four-wheeled vehicle steered by a VehicleAI component's direction and
 * speed. Start creates and tunes a WheelCollider for each wheel model, lowers the centre of mass,
 * and adds a wheel-height marker that separates obstacle contacts from ground. Each FixedUpdate
 * decides whether the target is ahead or behind and left or right, then applies motor torque,
 * brakes and front steering, spins and grounds the wheel models, and sets engine pitch from wheel
 * rpm. The collision callbacks overwrite that steering state for a window held in perpTime, so the
 * car backs or turns away from what it hit.
 */
using System;
using UnityEngine;

#pragma warning disable 1591

/// <summary>
/// This is one wheel's record. trans is the visible model, go and col are the generated collider
/// object and its WheelCollider, and rot is the model's spin angle kept in 0..360.
/// </summary>
[Serializable]
public class MyWheelData
{
    public Transform trans;
    public GameObject go;
    public WheelCollider col;
    public Vector3 startPos;
    public float rot;
    public float maxSteer;
    public float torque;
}

[Serializable]
public class SimpleCar : MonoBehaviour
{
    public float maxAllowedSpeed = 15f; //Maximum allowed speed (it can go faster if the real speed is <= that value)
    public Transform lookFrom; //An object that would be used to determine if the player can be seen
    public Transform lookPosition; // A position the lookFrom object should be at
    public Transform wheelFR; //Front Right wheel
    public Transform wheelFL; //Front Left wheel
    public Transform wheelBR; //Back Right wheel
    public Transform wheelBL; //Back Left wheel
    public float suspensionDistance = 0.2f; //The distance the wheel should reach in its jumps
    public float springs = 1000f; //Strength of the wheels
    public float dampers = 200f; //Damping value of the wheels (0 = spinning continously; higher = almost instant stopping)
    public float forwardFriction = 1f; //Normal friction value of the wheels
    public float sidewaysFriction = 1f; //Sideways friction value of the wheels
    public float wheelRadius = 0.25f; //Wheels radius; Should be adjusted to the car
    public float torque = 400f; //Traction torque
    public float brakeTorque = 80f; //Brakes torque
    public float wheelWeight = 2f; //Weight of each wheel
    public Vector3 shiftCenter = new Vector3(0, -1, 0); //A vector that would shift car's weight center, so it wouldn't tilt
    public float maxSteerAngle = 10f; //Maximum allowed steer angle of the wheels
    public float steerSmooth = 0.09f; //Smoothing out value of the wheels
    public float perpAngleInterval = 1f; //While car is perpendicular to the path, it'll hold its angle in order to not flip in mid air
    public float idleRPM = 10f; //RPM of the engine that is off RPM = 0, Go figure; Adjust with idle sound
    public float pitchMult = 0.1f; //Pitch multiplier that would be applied to the engine sound, basically adjust as you like
    
    /// <summary>
    /// The wheels are ordered FR, FL, BL, BR; FixedUpdate steers only indices 0 and 1.
    /// </summary>
    private MyWheelData[] wheels;
    private Transform t;
    private Rigidbody rb;
    /// <summary>
    /// This marker sits at the front-right wheel's local height; contact points above it count as
    /// obstacles, and those below count as ground.
    /// </summary>
    private Transform obstacleHeight;
    private VehicleAI ai;
    private AudioSource au;

    private float acc; //Target speed
    private Vector3 forward = Vector3.forward; //A forward direction of the car
    private bool inFront = true; //If target is in front of the car or behind
    private bool toRight = true; //If target is on the right side of the car or on the left side
    private float angle; //An angle to target
    /// <summary>
    /// collided is true while a hit's steering values override the AI direction.
    /// </summary>
    private bool collided;
    /// <summary>
    /// perpTime is the Time.time until which inFront stays fixed and collided is kept; -1 means no
    /// hold.
    /// </summary>
    private float perpTime = -1;
    private float stVelocity;
    private float motorRPM;
    /// <summary>
    /// killEngine is the time after which the engine sound may stop, pushed forward while the car
    /// is driving.
    /// </summary>
    private float killEngine;
    private float killEngineSoundTimeout = 3f; //After given time without input, car would try to stop the engine sound
    private bool busy = false; //Set busy to true to stop the car

    /// <summary>
    /// The method needs t, which Start sets first. It builds a child object at the wheel model's
    /// pose with a WheelCollider at zero torque and returns the record that ties them together.
    /// </summary>
    public virtual MyWheelData SetWheelParams(Transform wheel, float maxSteer, float torque)
    {
        GameObject modelCol = null;
        WheelCollider col = null;
        MyWheelData wheelData = null;
        modelCol = new GameObject("WheelCollider");
        modelCol.transform.parent = t;
        modelCol.transform.position = wheel.position;
        modelCol.transform.rotation = wheel.rotation;
        col = (WheelCollider)modelCol.AddComponent(typeof(WheelCollider));
        col.motorTorque = 0;
        wheelData = new MyWheelData();
        wheelData.trans = wheel;
        wheelData.go = modelCol;
        wheelData.col = col;
        wheelData.startPos = modelCol.transform.localPosition;
        wheelData.maxSteer = maxSteer;
        wheelData.torque = torque;
        return wheelData;
    }

    public virtual void Start()
    {
        t = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();
        ai = GetComponent<VehicleAI>();
        au = GetComponent<AudioSource>();

        GameObject temp = new GameObject("ObstacleHeight");
        obstacleHeight = temp.transform;
        obstacleHeight.parent = t;
        obstacleHeight.rotation = t.rotation;
        obstacleHeight.position = t.position;

        Vector3 p = obstacleHeight.localPosition;
        p.y = t.InverseTransformPoint(wheelFR.position).y;
        obstacleHeight.localPosition = p;

        // The body stays kinematic while colliders are added and tuned, and physics resumes below
        // after the centre-of-mass shift.
        rb.isKinematic = true;
        wheels = new MyWheelData[4];
        wheels[0] = SetWheelParams(wheelFR, maxSteerAngle, torque);
        wheels[1] = SetWheelParams(wheelFL, maxSteerAngle, torque);
        wheels[2] = SetWheelParams(wheelBL, 0, torque);
        wheels[3] = SetWheelParams(wheelBR, 0, torque);

        foreach (MyWheelData tempWheelData in wheels)
        {
            WheelCollider tempRCcol = tempWheelData.col;
            tempRCcol.suspensionDistance = suspensionDistance;

            // JointSpring and WheelFrictionCurve are structs, so each one is copied, edited and
            // assigned back, or the change would be lost.
            float tempFloat = springs;
            JointSpring tempSpring = tempRCcol.suspensionSpring;
            tempSpring.spring = tempFloat;
            tempRCcol.suspensionSpring = tempSpring;

            tempFloat = dampers;
            tempSpring = tempRCcol.suspensionSpring;
            tempSpring.damper = tempFloat;
            tempRCcol.suspensionSpring = tempSpring;

            tempFloat = forwardFriction;
            WheelFrictionCurve tempWFC = tempRCcol.forwardFriction;
            tempWFC.stiffness = tempFloat;
            tempRCcol.forwardFriction = tempWFC;

            tempFloat = sidewaysFriction;
            tempWFC = tempRCcol.sidewaysFriction;
            tempWFC.stiffness = tempFloat;
            tempRCcol.sidewaysFriction = tempWFC;

            tempRCcol.radius = wheelRadius;
            tempRCcol.mass = wheelWeight;
        }

        // For example, a computed centre of (0, 0.5, 0) plus the default shift becomes (0, -0.5,
        // 0), which makes rolling over harder.
        rb.centerOfMass = rb.centerOfMass + shiftCenter;
        rb.isKinematic = false;

        // The body's own collider ignores every enabled child collider, including the new
        // WheelColliders, so the car does not collide with itself.
        if (GetComponent<Collider>() != null && GetComponent<Collider>().enabled)
        {
            Collider[] myCols = GetComponentsInChildren<Collider>();
            foreach (Collider tempCol in myCols)
            {
                if (tempCol != GetComponent<Collider>() && tempCol.enabled)
                    Physics.IgnoreCollision(tempCol, GetComponent<Collider>(), true);
            }
        }

        // lookFrom is detached so the car's rotation does not swing it; Update copies
        // lookPosition's position into it instead.
        lookFrom.parent = null;
    }

    public virtual void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        Vector3 target = ai.direction;
        acc = ai.speed;
        forward = t.forward;
        forward.y = 0; // if car wouldn't be parallel to the flat plane adjust it to be so

        // target in front or behind
        bool tempInFront = t.InverseTransformDirection(target).z > 0;

        //adjusting perpendicular angle (if the car would stop and would wish to take a color using raycast would fail sometimes in this case)
        if (collided && acc == 0)
            perpTime = Time.time + perpAngleInterval * 2;

        //If time had passed assume no collision was registered
        if (perpTime < Time.time)
        {
            // Once the hold window has passed, drive direction comes from the AI target again and
            // any collision override ends.
            inFront = tempInFront;
            collided = false;
        }

        //If no collision was registered use standard values
        if (!collided)
        {
            // Vector3.Angle gives 0..180, so a target 30 degrees to the right while driving
            // forward gives 30.
            angle = Vector3.Angle(tempInFront ? forward : -forward, target);

            // Near 90 degrees the ahead/behind test could flip every step, so inFront is held for
            // perpAngleInterval seconds while angle and toRight still update.
            if (angle > 89)
                perpTime = Time.time + perpAngleInterval;

            toRight = t.InverseTransformDirection(target).x > 0;
        }

        //Get an angle to the target; Set sign
        float targetAngle = toRight ? angle : -angle;
        // Reversing mirrors the steering, so that same 30 degree target gives -30 when the car
        // backs up.
        if (inFront == false)
            targetAngle *= -1;

        float curacc = 0;
        // The sign of curacc sets the drive direction; reversing turns an AI speed of 1 into -1.
        if (acc != 0)
        {
            if (inFront == false)
                curacc = -acc;
            else
                curacc = acc;
        }
        // The car brakes whenever the AI speed is zero.
        bool brake = acc == 0;

        float distToTargetForward = 0;
        float brakeTorque = 0;

        // While busy, the torque factor stays 0, so the wheels only coast or brake.
        if (busy == false)
            distToTargetForward = curacc;

        if (brake)
            brakeTorque = this.brakeTorque;

        this.motorRPM = 0;
        foreach (MyWheelData tempWheelData in wheels)
        {
            WheelHit hit = new WheelHit();
            WheelCollider tempCol = tempWheelData.col;

            //adjusting the wheels
            tempWheelData.rot = Mathf.Repeat((tempWheelData.rot + (dt * tempCol.rpm) * 360 / 60), 360);
            tempWheelData.trans.localRotation = Quaternion.Euler(tempWheelData.rot, tempCol.steerAngle, 0); //"rot" here is just for spin

            //Rewriting Y so that adjustable height isn't ignored (in order to simulate a ground texture)
            if (tempCol.GetGroundHit(out hit))
            {
                var v = tempWheelData.trans.localPosition;
                // The ground gap along the car's up axis minus the radius is subtracted, so a 0.35
                // gap with a 0.25 radius moves the model down 0.1 and keeps it on uneven ground.
                v.y -= Vector3.Dot(tempWheelData.trans.position - hit.point, t.up) - tempCol.radius;
                tempWheelData.trans.localPosition = v;
            }

            //Accelerate
            if (rb.velocity.magnitude < maxAllowedSpeed)
            {
                // Torque is the signed speed factor times the wheel torque, such as 1 × 400 = 400;
                // above maxAllowedSpeed the wheel coasts.
                tempWheelData.col.motorTorque = distToTargetForward * tempWheelData.torque;
                Debug.DrawRay(tempWheelData.trans.position, GetComponent<Rigidbody>().velocity, Color.red);
            }
            else
            {
                tempWheelData.col.motorTorque = 0;
            }

            //Adjusting torque brake
            tempWheelData.col.brakeTorque = brakeTorque;

            //Steering the wheels
            if (tempWheelData == wheels[0] || tempWheelData == wheels[1])
            {
                // The front wheels keep their last angle while busy or while no speed is
                // commanded.
                if (busy == false && curacc != 0)
                {
                    // The angle is clamped, so a 30 degree target with a 10 degree maximum becomes
                    // 10. One shared stVelocity eases both front wheels over about steerSmooth
                    // seconds.
                    float v = Mathf.Clamp(targetAngle, -tempWheelData.maxSteer, tempWheelData.maxSteer);
                    tempWheelData.col.steerAngle = Mathf.SmoothDampAngle(tempCol.steerAngle, v, ref this.stVelocity, steerSmooth);
                }
            }

            // The four wheel rpms are summed, capped at 6500 and floored at idleRPM, so a negative
            // sum while reversing reads as idle.
            this.motorRPM += tempCol.rpm;
        }

        if (this.motorRPM > 6500)
            this.motorRPM = 6500;

        //makes RPM won't go to 0
        this.motorRPM = Mathf.Max(this.motorRPM, this.idleRPM);

        if (au != null)
        {
            // With idleRPM 10, pitchMult 0.1 and a sum of 110, the pitch is 1 + 100/10 × 0.1 = 2,
            // clamped to 1..5.
            float pitch = Mathf.Clamp(1 + (this.motorRPM - this.idleRPM) / this.idleRPM * pitchMult, 1, 5);

            au.pitch = pitch;
            if (busy == false && (this.motorRPM > this.idleRPM + 1 || curacc != 0))
            {
                if (!au.isPlaying)
                    au.Play();

                this.killEngine = Time.time + this.killEngineSoundTimeout;

            }
            else
            {
                // The sound stops only after killEngineSoundTimeout seconds, 3 by default, with no
                // movement or command.
                if (au.isPlaying && Time.time > this.killEngine)
                    au.Stop();
            }
        }

        //Don't let car turn if it flipped 
        if (Mathf.Abs(Mathf.DeltaAngle(0, t.localRotation.eulerAngles.z)) > 45)
        {
            // eulerAngles.z lies in 0..360, so it is wrapped to -180..180; a roll of 50 degrees
            // either way is above 45 and is zeroed.
            t.localRotation = Quaternion.Euler(t.localRotation.eulerAngles.x, t.localRotation.eulerAngles.y, 0);
        }
    }

    public virtual void Update()
    {
        if (GameStatus.fade == true)
        {
            // The body is frozen while GameStatus.fade is set, and physics resumes once the flag
            // clears.
            rb.isKinematic = true;
        }
        else
        {
            if (rb.isKinematic == true)
                rb.isKinematic = false;

            lookFrom.position = lookPosition.position;
        }
    }

    /// <summary>
    /// The loop keeps the contact with the greatest world y. The first contact always passes the
    /// &gt;= test, so cachedPoint is set whenever a contact exists.
    /// </summary>
    public virtual void OnCollisionEnter(Collision collision)
    {
        ContactPoint point = new ContactPoint();
        if (collision.contacts.Length > 0)
            point = collision.contacts[0];

        Vector3 cachedPoint = new Vector3();

        //Attempt to find collision point that is closest to the road
        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.point.y >= point.point.y)
            {
                point = contact;
                cachedPoint = obstacleHeight.InverseTransformPoint(contact.point);
            }
        }

        //Collision worked?
        if (collision.contacts.Length > 0 && cachedPoint.y > 0)
        {
            perpTime = Time.time + perpAngleInterval * 2;
            collided = true;

            //Get derection to position, remove height to only count flat plane
            Vector3 tempDir = t.position - point.point;
            tempDir.y = 0;

            //Determine if obsatcle is in front of us or behind
            inFront = t.InverseTransformDirection(tempDir).z > 0;

            //Determine where to turn to avoid obsatcle (if it's relatively +-45 degree perpendicular forward then steer maximum possible
            Vector3 tempV = t.InverseTransformDirection(point.normal);
            tempV.y = 0;
            // A side-facing normal steers away by the angle to the obstacle. A head-on normal uses
            // maxSteerAngle and keeps the current toRight.
            if (Mathf.Abs(tempV.z) < Mathf.Abs(tempV.x))
            {
                toRight = tempV.x > 0;
                angle = -Vector3.Angle(inFront ? forward : -forward, tempDir);

                if (inFront == false)
                    angle *= -1;
            }
            else
            {
                angle = maxSteerAngle;
            }
        }
    }

    /// <summary>
    /// This repeats OnCollisionEnter but runs only when collided is false, so contact that lasts
    /// past the hold window starts a new avoidance.
    /// </summary>
    public virtual void OnCollisionStay(Collision collision)
    {
        ContactPoint point = new ContactPoint();
        if (collision.contacts.Length > 0)
            point = collision.contacts[0];

        Vector3 cachedPoint = new Vector3();

        //Attempt to find collision point that is closest to the road
        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.point.y >= point.point.y)
            {
                point = contact;
                cachedPoint = obstacleHeight.InverseTransformPoint(contact.point);

                Debug.DrawRay(contact.point, contact.normal, Color.red);
            }
        }

        //Collision worked?
        if (collided == false && collision.contacts.Length > 0 && cachedPoint.y > 0)
        {
            perpTime = Time.time + perpAngleInterval * 2;
            collided = true;

            //Get derection to position,so remove height to only count flat plane
            Vector3 tempDir = t.position - point.point;
            tempDir.y = 0;

            //Determine if obsatcle is in front of us or behind
            inFront = t.InverseTransformDirection(tempDir).z > 0;

            //Determine where to turn to avoid obsatcle (if it's relatively +-45 degree perpendicular forward then steer maximum possible
            Vector3 tempV = t.InverseTransformDirection(point.normal);
            tempV.y = 0;
            if (Mathf.Abs(tempV.z) < Mathf.Abs(tempV.x))
            {
                toRight = tempV.x > 0;
                angle = -Vector3.Angle(inFront ? forward : -forward, tempDir);

                if (inFront == false)
                    angle *= -1;
            }
            else
            {
                angle = maxSteerAngle;
            }
        }
    }

    public virtual void OnEnable()
    {
        // On first enable OnEnable runs before Start, so t is still null and Start does the
        // detaching; later re-enables detach lookFrom again.
        if (t != null)
            lookFrom.parent = null;
    }

    public virtual void OnDisable()
    {
    }

    public virtual void Disable()
    {
        // busy stops torque, steering and engine sound restarts; au must exist here.
        busy = true;
        au.Stop();
    }

    public virtual void Detonate()
    {
        // lookFrom was detached in Start, so it is not part of the car's hierarchy and is passed
        // to Spawner.Destroy on its own.
        Spawner.Destroy(lookFrom.gameObject);
    }
}
