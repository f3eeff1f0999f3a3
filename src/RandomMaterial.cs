/*
 * Assigns one random entry of materials to this object's Renderer or Projector on Awake; an empty
 * array leaves the material unchanged.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Random Material")]
public class RandomMaterial : MonoBehaviour
{
	public	MaterialType	materialType = MaterialType.RendererMaterial;
	public	Material[]		materials;
	
	public void Awake ()
	{
		if (materials.Length == 0) return;
			
		switch (materialType)
		{
		case MaterialType.RendererMaterial:
			// The integer Random.Range excludes its upper bound, so the index stays within the
			// array.
			GetComponent<Renderer>().material  = materials[Random.Range(0, materials.Length)];
			break;
		case MaterialType.ProjectorMaterial:
			GetComponent<Projector>().material = materials[Random.Range(0, materials.Length)];
			break;
		}
	}
}
