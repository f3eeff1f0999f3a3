/*
 * Orbits the camera around the average position of every object tagged inCameraTag and moves in or
 * out so they all fit on screen. Each LateUpdate re-finds the tagged objects and averages their
 * positions. It measures their screen bounding box, padded by 20% of the screen on each side, and
 * scales the current distance by the larger share of the screen that box fills. That distance is
 * clamped and smoothed. Orbit angles follow input only while space is held or a camera joystick is
 * set.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/Mouse Orbit and Zoom")]
public class MouseOrbitZoom : MonoBehaviour {
	public Joystick  cameraJoystick;
	public string  inCameraTag = "InCamera";
	public float  smoothTime = 0.8f;
	public float  maxDistance = 50;
	public float  minDistance;
	public float  xSpeed = 4;
	public float  ySpeed = 1.6f;
	public float  yMinLimit;
	public float  yMaxLimit = 80;
	Camera  c;
	float  distance = 10;
	float  targetDistance = 10;
	float  distanceVelocity = 0;
	GameObject[]  targets;
	float  x = 0;
	float  y = 0;

	public virtual void  OnEnable (){
		c = GetComponent<Camera>();
		var  angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		if (GetComponent<Rigidbody>() != null) {
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}

	public virtual void  LateUpdate (){
		targets = GameObject.FindGameObjectsWithTag(inCameraTag);
		// With no tagged objects the camera stays where it is, and the averaging below never
		// divides by zero.
		if (targets.Length == 0) {
			return;
		}
		var  playerCenter = new Vector3(0, 0, 0);
		{
			var  centerTargets = targets;
			var  centerCount = centerTargets.Length;
			for (var  i = 0; i < centerCount; ++i) {
				var  target = centerTargets[i];
				playerCenter.x = playerCenter.x + target.transform.position.x;
				playerCenter.y = playerCenter.y + target.transform.position.y;
				playerCenter.z = playerCenter.z + target.transform.position.z;
			}
		}
		playerCenter.x = playerCenter.x / targets.Length;
		playerCenter.y = playerCenter.y / targets.Length;
		playerCenter.z = playerCenter.z / targets.Length;
		// min starts at the screen size and max at zero, so the first target sets both.
		var  min = new Vector2(c.pixelWidth, c.pixelHeight);
		var  max = new Vector2(0, 0);
		{
			var  boundsTargets = targets;
			var  boundsCount = boundsTargets.Length;
			for (var  i = 0; i < boundsCount; ++i) {
				var  target = boundsTargets[i];
				var  screenPos = c.WorldToScreenPoint(target.transform.position);
				if (screenPos.x < min.x) {
					min.x = screenPos.x;
				}
				if (screenPos.x > max.x) {
					max.x = screenPos.x;
				}
				if (screenPos.y < min.y) {
					min.y = screenPos.y;
				}
				if (screenPos.y > max.y) {
					max.y = screenPos.y;
				}
			}
		}
		max.x += c.pixelWidth * 0.2f;
		min.x -= c.pixelWidth * 0.2f;
		max.y += c.pixelHeight * 0.2f;
		min.y -= c.pixelHeight * 0.2f;
		var  targetWidthPercentage = (max.x - min.x) / c.pixelWidth;
		var  targetHeightPercentage = (max.y - min.y) / c.pixelHeight;
		// If the targets span 30% of the width and 10% of the height, padding makes these 0.7 and
		// 0.5; distance 10 gives a target of 7, so the camera closes in. Shares above 1 push it
		// out.
		targetDistance = distance * Mathf.Max(targetWidthPercentage, targetHeightPercentage);
		targetDistance = Mathf.Clamp(targetDistance, minDistance, maxDistance);
		distance = Mathf.SmoothDamp(distance, targetDistance, ref distanceVelocity, smoothTime);
		if (Input.GetKey("space") || cameraJoystick != null) {
			x += Mathf.Clamp((Input.touchCount == 0 ? Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4") : (cameraJoystick != null ? cameraJoystick.position.x : 0)), -1, 1) * GameStatus.mouseSensitivityX;
			y -= Mathf.Clamp((Input.touchCount == 0 ? Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4") : (cameraJoystick != null ? cameraJoystick.position.y : 0)), -1, 1) * GameStatus.mouseSensitivityY;
			y = ClampAngle(y, yMinLimit, yMaxLimit);
		}
		var  rotation = Quaternion.Euler(y, x, 0);
		// The camera sits distance units back along the rotated -z axis from the centre, looking
		// at it.
		var  position = rotation * new Vector3(0, 0, -distance) + playerCenter;
		transform.rotation = rotation;
		transform.position = position;
	}

	/// <summary>
	/// Wraps by one turn at most, then clamps to the pitch limits.
	/// </summary>
	public static float  ClampAngle (float  angle , float  min , float  max ){
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
}
