/*
 * Rotates the camera from the device gyroscope, a touch stick, or both. In full-VR gyro mode, the
 * smoothed attitude is corrected by referenceRotation, converted to Unity's handedness, and
 * combined with either the stick angles or the stored cameraBase. Otherwise the gyro's unbiased
 * rotation rate and the stick add to yaw x and pitch y, which are clamped and applied as Euler
 * angles. gyro is assigned only in AttachGyro, which Start calls when gyroSupported is set.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/Gyro Camera")]
public class GyroCamera : MonoBehaviour {
	public Joystick  cameraJoystick;
	public float  yMinLimit = -80;
	public float  yMaxLimit = 80;
	Transform  t;
	float  x;
	float  y;
	Gyroscope  gyro;
	Quaternion  cameraBase = Quaternion.identity;
	Quaternion  referenceRotation = Quaternion.identity;
	Quaternion  gyroRotation = Quaternion.identity;
	Quaternion  calibration = Quaternion.identity;
	Quaternion  baseOrientation = Quaternion.Euler(90, 0, 0);
	Quaternion  gyroFiltered = Quaternion.identity;

	public virtual void  Start (){
		t = transform;
		x = t.eulerAngles.y;
		y = t.eulerAngles.x;
		if (GameStatus.gyroSupported) {
			AttachGyro(true);
		}
	}

	public virtual void  Update (){
		if (cameraJoystick != null) {
			x += cameraJoystick.position.x * GameStatus.mouseSensitivityX;
			y -= cameraJoystick.position.y * GameStatus.mouseSensitivityY;
		}
		if (GameStatus.useGyro && GameStatus.fullVR) {
			var  yQuaternion = Quaternion.Euler(y, 0, 0);
			var  zQuaternion = Quaternion.Euler(0, x, 0);
			// gyroSmoothing is the per-frame Slerp fraction: 0.5 moves halfway to the new attitude
			// each frame, and 1 takes it raw.
			if (GameStatus.gyroSmoothing != 1) {
				gyroFiltered = Quaternion.Slerp(gyroFiltered, gyro.attitude, GameStatus.gyroSmoothing);
			} else {
				gyroFiltered = gyro.attitude;
			}
			if (GameStatus.fingerRotation) {
				// With fingerRotation, the stick yaw is applied before the gyro rotation and the
				// stick pitch after it, so the touch stick can still turn the view in VR mode.
				gyroRotation = zQuaternion * ConvertRotation(referenceRotation * gyroFiltered) * yQuaternion;
			} else {
				gyroRotation = cameraBase * ConvertRotation(referenceRotation * gyroFiltered);
			}
		} else {
			if (GameStatus.useGyro) {
				x -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
				y -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
			}
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			gyroRotation = Quaternion.Euler(y, x, 0);
		}
		t.rotation = gyroRotation;
	}

	public virtual void  AttachGyro (bool  attach ){
		gyro = Input.gyro;
		gyro.enabled = attach;
		if (attach) {
			// Calibration must be set before RecalculateReferenceRotation, which inverts it
			// together with baseOrientation.
			UpdateCalibration(true);
			UpdateCameraBaseRotation(true);
			RecalculateReferenceRotation();
		}
	}

	public virtual void  UpdateCameraBaseRotation (bool  onlyHorizontal ){
		if (onlyHorizontal) {
			var  fw = t.forward;
			fw.y = 0;
			// A camera looking straight up or down has no horizontal forward, so the base falls
			// back to identity.
			if (fw == Vector3.zero) {
				cameraBase = Quaternion.identity;
			} else {
				cameraBase = Quaternion.Euler(0, t.localRotation.eulerAngles.y, 0);
			}
		} else {
			cameraBase = t.rotation;
		}
	}

	public virtual void  UpdateCalibration (bool  onlyHorizontal ){
		if (onlyHorizontal) {
			var  fw = (gyro.attitude) * -Vector3.forward;
			fw.z = 0;
			if (fw == Vector3.zero) {
				calibration = Quaternion.identity;
			} else {
				calibration = Quaternion.FromToRotation(Vector3.up, fw);
			}
		} else {
			calibration = gyro.attitude;
		}
	}

	public virtual void  RecalculateReferenceRotation (){
		referenceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}

	public static Quaternion  ConvertRotation (Quaternion  q ){
		// Negating z and w turns the gyroscope's right-handed attitude into Unity's left-handed
		// rotation.
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}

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
