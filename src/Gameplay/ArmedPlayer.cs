/*
 * On entering a ship, takes over the ship's weapons array itself, not a copy.
 */
using UnityEngine;

namespace Gameplay
{
	public class ArmedPlayer : MonoBehaviour
	{
		public ShipCannonGroup[] weapons;

		public void OnVehicleEnter(Ship ship)
		{
			weapons = ship.weapons;
		}
	}
}
