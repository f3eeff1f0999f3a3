/*
 * Two inspector flags, includingJump and includingIdle, both false by default.
 */
using System;

[Serializable]
public class TPSLeftHand
{
	public bool includingJump;

	public bool includingIdle;
}
