/*
 * Drives a boat from input while the player is parented to it. VehicleActivate saves the player's
 * old parent before reparenting. StopUsing restores that parent and the field of view that
 * SetVehicleFov saved, so SetVehicleFov must run first. Update samples the axes only while the
 * player is still a child, and FixedUpdate applies them.
 */
using UnityEngine;

namespace Gameplay
{
	public class Boat : MonoBehaviour
	{
		public float fieldOfView = 70f;

		public float speed = 4f;

		public float turnSpeed = 30f;

		protected GameObject player;

		protected Camera vehicleCamera;

		private Transform oldPlayerParent;

		private float oldFieldOfView;

		private float throttle;

		private float steering;

		public virtual void VehicleActivate(GameObject player)
		{
			this.player = player;
			oldPlayerParent = player.transform.parent;
			player.transform.SetParent(transform);
		}

		public virtual void StopUsing()
		{
			player.transform.SetParent(oldPlayerParent);
			vehicleCamera.fieldOfView = oldFieldOfView;
		}

		protected void EnablePlayerScripts(GameObject player, bool enable)
		{
			player.GetComponent<Uniblocks.PlayerMovement>().enabled = enable;
		}

		protected void SetVehicleFov()
		{
			oldFieldOfView = vehicleCamera.fieldOfView;
			vehicleCamera.fieldOfView = fieldOfView;
		}

		protected virtual void Update()
		{
			bool aboard = player != null && player.transform.parent == transform;
			throttle = aboard ? Input.GetAxis("Vertical") : 0f;
			steering = aboard ? Input.GetAxis("Horizontal") : 0f;
		}

		protected virtual void FixedUpdate()
		{
			// The yaw is applied on the right, about the boat's own axis. With steering 1 and
			// deltaTime 0.125, each call turns 30 × 0.125 = 3.75 degrees and moves 4 × 0.125 = 0.5
			// units along forward.
			transform.rotation = transform.rotation * Quaternion.Euler(0f, steering * turnSpeed * Time.deltaTime, 0f);
			transform.position += transform.forward * (throttle * speed * Time.deltaTime);
		}
	}
}
