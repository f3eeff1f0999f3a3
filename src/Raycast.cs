/*
 * Each frame this casts a ray from the main camera through the mouse and moves a marker object to
 * the point it hits. While the left button is held, it spawns the selected prefab at the marker,
 * at most once every 0.1 seconds. Space and Up step the selection forward and Down steps it back,
 * wrapping around the array and showing the index in a GUI text.
 */
using UnityEngine;

[System.Serializable]
public class Raycast : MonoBehaviour {

public GameObject moveThis;
public RaycastHit hit;
public GameObject[] createThis;
public float cooldown;
public float changeCooldown;
public int selected;
public GUIText writeThis;
private float rndNr;

void Start()
{
writeThis.text = selected.ToString();
}
// Update is called once per frame
void Update () 
{
   // Both timers count down only while they are positive, so they stop at or just below zero.
   if(cooldown > 0) cooldown -= Time.deltaTime;
   if(changeCooldown > 0) changeCooldown -= Time.deltaTime;
   
   Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
   if(Physics.Raycast(ray, out hit))
   {
      moveThis.transform.position = hit.point;
      if(Input.GetMouseButton(0))
      {
	      if(cooldown <= 0)
	      { 
	      Instantiate(createThis[selected], moveThis.transform.position, moveThis.transform.rotation);
	      cooldown = 0.1f;
	      }
      }
   }
   if(Input.GetKeyDown("space"))
   {
   if(changeCooldown <= 0)
   {
      selected = selected + 1;
      // With three prefabs, a selection of 2 becomes 3 and wraps back to 0.
      if(selected > (createThis.Length-1)) selected = 0;
	  writeThis.text = selected.ToString();
	  changeCooldown = 0.1f;
      }
   }

   if(Input.GetKeyDown(KeyCode.UpArrow)) {
     if(changeCooldown <= 0)
   {
      selected = selected + 1;
      if(selected > (createThis.Length-1)) selected = 0;
	  writeThis.text = selected.ToString();
	  changeCooldown = 0.1f;
      }
   }
    if(Input.GetKeyDown(KeyCode.DownArrow)) {
     if(changeCooldown <= 0)
   {
      selected = selected - 1;
      // Stepping below 0 wraps to the last index, for example to 2 with three prefabs.
      if(selected < 0) selected = (createThis.Length-1);
	  writeThis.text = selected.ToString();
	  changeCooldown = 0.1f;
      }
   }
}
}
