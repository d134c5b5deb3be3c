/*
 * Orbits a follower around a target at a fixed pitch and distance. Update steers a goal yaw:
 * holding the button spins it and resets the touch timer. After steadyAfterTouchDuration without a
 * touch, the goal yaw eases toward the target's heading plus startYAngle. FixedSmoothMove lerps
 * the applied yaw toward the goal and sets the follower distance units behind target plus
 * lookAtOffset along its own forward.
 */
using GameUI;
using UnityEngine;

namespace Gameplay
{
	public class FreeRotationFollowCamera
	{
		public class CameraConfig
		{
			public float cameraAutoAngleSpeed, cameraAutoSmoothSpeed, cameraManualAngleSpeed, cameraManualSmoothSpeed;
			public float distance, startYAngle, steadyAfterTouchDuration, steadyAfterTouchSmoothDuration, xAngle;
			public Vector3 lookAtOffset;
		}

		private CameraConfig config;

		private Transform target;

		private Transform follower;

		private SimpleRepeatButton button;

		private float angle;

		private float smoothAngle;

		private float sinceTouch = float.MaxValue;

		public FreeRotationFollowCamera(CameraConfig config, Transform target, Transform follower, SimpleRepeatButton button)
		{
			this.config = config;
			this.target = target;
			this.follower = follower;
			this.button = button;
			angle = smoothAngle = Heading() + config.startYAngle;
		}

		public void Update()
		{
			if (button.pressed)
			{
				sinceTouch = 0f;
				angle += config.cameraManualAngleSpeed * Time.deltaTime;
			}
			else
			{
				sinceTouch += Time.deltaTime;
				if (sinceTouch >= config.steadyAfterTouchDuration)
				{
					angle = Mathf.MoveTowardsAngle(angle, Heading() + config.startYAngle, config.cameraAutoAngleSpeed * Time.deltaTime);
				}
			}
		}

		public void FixedSmoothMove()
		{
			// The rate blends from manual to auto as sinceTouch fills
			// steadyAfterTouchSmoothDuration. Lerp clamps, so the initial float.MaxValue gives the
			// auto rate.
			float smoothSpeed = Mathf.Lerp(config.cameraManualSmoothSpeed, config.cameraAutoSmoothSpeed, sinceTouch / config.steadyAfterTouchSmoothDuration);
			smoothAngle = Mathf.Lerp(smoothAngle, angle, smoothSpeed * Time.deltaTime);
			follower.rotation = Quaternion.Euler(config.xAngle, smoothAngle, 0f);
			follower.position = target.position + config.lookAtOffset + follower.forward * -config.distance;
		}

		private float Heading()
		{
			// A forward of (0,0,1) gives 0 degrees and (1,0,0) gives 90.
			return Mathf.Atan2(target.forward.x, target.forward.z) * Mathf.Rad2Deg;
		}
	}
}
