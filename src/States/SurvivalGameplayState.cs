/*
 * Shows and hides the connector's panels as the player enters or leaves a vehicle. EnteredVehicle
 * stores the ship and hides the move-mode button. ExitVehicle clears the ship, hides the shooting
 * panel and recomputes the left-right buttons. Those buttons are visible exactly when no vehicle
 * is held.
 */
using UnityEngine;

namespace States
{
	public class SurvivalGameplayState
	{
		public SurvivalGameplayStateConnector connector;

		private Ship vehicle;

		public SurvivalGameplayStateConnector GetConnector()
		{
			return connector;
		}

		public void EnableDigAndAdd(bool enable)
		{
			connector.digAndAddButtons.SetActive(enable);
		}

		public void EnableMoveModeChange(bool enable, bool animate)
		{
			connector.moveModeButton.SetActive(enable);
		}

		public void EnteredVehicle(Ship ship)
		{
			vehicle = ship;
			EnableMoveModeChange(false, false);
		}

		public void ExitVehicle()
		{
			vehicle = null;
			connector.shootingPanel.SetActive(false);
			UpdateLeftRightButtonAvaibility();
		}

		public void UpdateLeftRightButtonAvaibility()
		{
			connector.leftRightButtons.SetActive(vehicle == null);
		}
	}

	public class SurvivalGameplayStateConnector
	{
		public GameObject shootingPanel, digAndAddButtons, moveModeButton, leftRightButtons;
	}
}
