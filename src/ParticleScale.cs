/*
 * Scales a particle emitter once at Start by multiplying its particle sizes, linear velocities and
 * spin speeds by one factor, so the whole effect grows or shrinks consistently.
 */
using UnityEngine;

[System.Serializable]
public class ParticleScale : MonoBehaviour {

/// <summary>
/// A value of 1 leaves the emitter unchanged, while 2 doubles every size and speed.
/// </summary>
public float particleScale = 1;
// Use this for initialization
void Start () {

//this enlarges the object size
   GetComponent<ParticleEmitter>().minSize *= particleScale;
   GetComponent<ParticleEmitter>().maxSize *= particleScale;

//this allows the objectss to fly faster
   GetComponent<ParticleEmitter>().worldVelocity *= particleScale;
   GetComponent<ParticleEmitter>().localVelocity *= particleScale;
   GetComponent<ParticleEmitter>().rndVelocity *= particleScale;

//this spins the objects faster
   GetComponent<ParticleEmitter>().angularVelocity *= particleScale;
   GetComponent<ParticleEmitter>().rndAngularVelocity *= particleScale;

}
}
