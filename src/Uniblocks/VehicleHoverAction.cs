/*
 * Toggles boarding: it leaves a Boat found on this object or any parent, else it boards
 * hoveredVehicle.
 */
using Gameplay;
using UnityEngine;

namespace Uniblocks
{
	public class VehicleHoverAction : MonoBehaviour
	{
		public Boat hoveredVehicle;

		public void OnVehicleUse()
		{
			Boat aboard = GetComponentInParent<Boat>();
			if (aboard != null)
			{
				aboard.StopUsing();
			}
			else
			{
				hoveredVehicle.VehicleActivate(gameObject);
			}
		}
	}
}
