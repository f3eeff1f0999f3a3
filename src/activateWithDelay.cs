/*
 * Sums frame time and switches the target object on once the total passes delay.
 */
using UnityEngine;

[System.Serializable]
public class activateWithDelay : MonoBehaviour {

public GameObject activateThis;

public float delay = 2;
private float delayTime;
// Update is called once per frame
void Update () {

delayTime += Time.deltaTime;
if(delayTime > delay == true) activateThis.SetActive (true);

}
}
