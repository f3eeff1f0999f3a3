/*
 * Serializable flags for snapping the left hand to the weapon, with jump and idle variants.
 */
using System;

[Serializable]
public class AILeftHand
{
    public bool alwaysSnapHandToWeapon;
    public bool includingJump = true;
    public bool includingIdle = true;
}
