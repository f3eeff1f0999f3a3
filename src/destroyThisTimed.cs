/*
 * Schedules this object's own removal destroyTime seconds after Start.
 */
using UnityEngine;

[System.Serializable]
public class destroyThisTimed : MonoBehaviour {

public float destroyTime = 5;
// Use this for initialization
void Start () {
Destroy (gameObject, destroyTime);
}
}
