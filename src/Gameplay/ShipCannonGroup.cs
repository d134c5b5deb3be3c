/*
 * Switches the group on or off through its enabled flag.
 */
using UnityEngine;

namespace Gameplay
{
	public class ShipCannonGroup : MonoBehaviour
	{
		public void ActiveCannons()
		{
			enabled = true;
		}

		public void DeactiveCannons()
		{
			enabled = false;
		}
	}
}
