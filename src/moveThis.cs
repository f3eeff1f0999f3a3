/*
 * Moves the object every frame at constant per-axis speeds along its local axes, scaled by frame
 * time.
 */
using UnityEngine;

[System.Serializable]
public class moveThis : MonoBehaviour {

public float translationSpeedX;
public float translationSpeedY = 1;
public float translationSpeedZ;
// Update is called once per frame
void Update () {
    //this will move the attached gameObject
     transform.Translate (new Vector3 (translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
}
}
