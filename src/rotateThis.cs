/*
 * Spins the object every frame around its local axes by the per-axis speeds, in degrees per
 * second.
 */
using UnityEngine;

[System.Serializable]
public class rotateThis : MonoBehaviour {

public float rotationSpeedX = 90;
public float rotationSpeedY;
public float rotationSpeedZ;
public Vector3 rotationVector = new Vector3 (90, 0, 0);
// Update is called once per frame
void Update () {
    //this will rotate the attached gameObject
    transform.Rotate(new Vector3 (rotationSpeedX, rotationSpeedY, rotationSpeedZ)* Time.deltaTime);
}
}
