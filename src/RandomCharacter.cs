/*
 * Gives a character a random look by keeping one random piece from each part array and
 * deactivating the rest. Start makes the choice once and stores the indices. Each later OnEnable
 * deactivates the unchosen pieces again, so a re-enabled character keeps the same look.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Random Character")]
public class RandomCharacter : MonoBehaviour {

public GameObject[] faces;
public GameObject[] hairs;
public GameObject[] tops;
public GameObject[] pants;
public GameObject[] shoes;

private int	face;
private int	hair;
private int	top;
private int	pant;
private int	shoe;

private bool	started;

void  Start (){

// Empty arrays are skipped and their index stays 0. The chosen piece is left as it is and never
// switched on. E.g. with three hairs and hair 1, hairs[0] and hairs[2] are turned off.
if (faces.Length != 0) {
	face	=	Random.Range(0, faces.Length);
	
	for(var i=0; i<faces.Length; i++)
		if (i != face)
			faces[i].SetActive(false);
}

if (hairs.Length != 0) {
	hair	=	Random.Range(0, hairs.Length);
	
	for(var i=0; i<hairs.Length; i++)
		if (i != hair)
			hairs[i].SetActive(false);
}

if (tops.Length != 0) {
	top	=	Random.Range(0, tops.Length);
	
	for(var i=0; i<tops.Length; i++)
		if (i != top)
			tops[i].SetActive(false);
}

if (pants.Length != 0) {
	pant	=	Random.Range(0, pants.Length);
	
	for(var i=0; i<pants.Length; i++)
		if (i != pant)
			pants[i].SetActive(false);
}

if (shoes.Length != 0) {
	shoe	=	Random.Range(0, shoes.Length);
	
	for(var i=0; i<shoes.Length; i++)
		if (i != shoe)
			shoes[i].SetActive(false);
}

started	=	true;
}

void  OnEnable (){

	// Unity runs the first OnEnable before Start, when no choice exists yet.
	if (!started)
		return;

if (faces.Length != 0) {
	for(var i=0; i<faces.Length; i++)
		if (i != face)
			faces[i].SetActive(false);
}

if (hairs.Length != 0) {
	for(var i=0; i<hairs.Length; i++)
		if (i != hair)
			hairs[i].SetActive(false);
}

if (tops.Length != 0) {
	for(var i=0; i<tops.Length; i++)
		if (i != top)
			tops[i].SetActive(false);
}

if (pants.Length != 0) {
	for(var i=0; i<pants.Length; i++)
		if (i != pant)
			pants[i].SetActive(false);
}

if (shoes.Length != 0) {
	for(var i=0; i<shoes.Length; i++)
		if (i != shoe)
			shoes[i].SetActive(false);
}
}

}
