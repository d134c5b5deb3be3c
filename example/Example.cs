// Plays Unity's part: lays out the scene and runs frames.
using Common.Managers;
using GameUI;
using Gameplay;
using States;
using Uniblocks;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// LayOutScene adds components in dependency order. Each AddComponent runs Awake at once, so every
/// manager is in Manager's static list before anything calls Manager.Get. It returns the player,
/// which has a head child with the camera, and the ship, which has two cannon-group children.
/// </summary>
public static class Example {
	public static (GameObject player, Ship ship) LayOutScene(string gameName) {
		GameObject managers = new(), player = new(), head = new(), shipObject = new();
		managers.AddComponent<ConnectionInfoManager>().gameName = gameName;
		managers.AddComponent<StatsManager>();
		managers.AddComponent<IAPManager>();
		StateMachineManager states = managers.AddComponent<StateMachineManager>();
		// GetStateInstance creates the state on first request and caches it. The connector and its
		// four panels must be set before any state method runs, because those methods call
		// SetActive on them unguarded.
		SurvivalGameplayState survival = (SurvivalGameplayState)states.GetStateInstance(typeof(SurvivalGameplayState));
		survival.connector = new() { shootingPanel = new(), digAndAddButtons = new(), moveModeButton = new(), leftRightButtons = new() };
		survival.connector.shootingPanel.SetActive(false);
		states.currentState = survival;
		player.AddComponent<Health>();
		player.AddComponent<ArmedPlayer>();
		player.AddComponent<PlayerMovement>();
		player.AddComponent<CameraEventsSender>();
		head.transform.SetParent(player.transform);
		head.AddComponent<Camera>();
		head.AddComponent<Animator>();
		// The head holds the only SimpleRepeatButton in the player's hierarchy, so Main and the
		// tests reach it through GetComponentInChildren or from the camera object.
		head.AddComponent<MouseLookController>().cameraButton = head.AddComponent<SimpleRepeatButton>();
		shipObject.AddComponent<Health>();
		// Two groups are made, each disabled, before Ship is added; Main reads ship.weapons[0] and
		// the tests read ship.weapons[1].
		for (int i = 0; i < 2; i++) {
			GameObject cannons = new();
			cannons.transform.SetParent(shipObject.transform);
			cannons.AddComponent<ShipCannonGroup>().enabled = false;
		}
		Ship ship = shipObject.AddComponent<Ship>();
		// hoveredVehicle is typed Boat, so this assignment needs Ship to derive from Boat.
		player.AddComponent<VehicleHoverAction>().hoveredVehicle = ship;
		return (player, ship);
	}

	public static void Main() {
		// The price keys use the game name passed to LayOutScene as a prefix, as the tests do with
		// game + ".noads".
		Store.prices["program.coins"] = "$0.99";
		Store.prices["program.noads"] = "$2.99";
		var (player, ship) = LayOutScene("program");
		SimpleRepeatButton cameraButton = player.GetComponentInChildren<SimpleRepeatButton>();
		VehicleHoverAction hover = player.GetComponent<CameraEventsSender>().GetHoverAction<VehicleHoverAction>();
		// Time.deltaTime is 0.125 s, so 8 frames make one second; with 0 frames, Step only logs
		// the current state.
		void Step(string done, int frames) {
			for (int i = 0; i < frames; i++) {
				Loop.RunFrame();
			}
			Debug.Log(done + ": aboard " + (player.transform.parent == ship.transform) + ", ship " + ship.transform.position + ", cannons " + ship.weapons[0].enabled + ", hp " + player.GetComponent<Health>().hp);
		}
		Step("Started", 1);
		// OnVehicleUse toggles: the player has no Boat among its parents yet, so this call boards
		// the hovered ship.
		hover.OnVehicleUse();
		Step("Boarded", 8);
		Input.axes["Vertical"] = Input.axes["Horizontal"] = 1f;
		cameraButton.pressed = true;
		Step("Sailed, camera button held", 16);
		Input.axes.Clear();
		cameraButton.pressed = false;
		hover.OnVehicleUse();
		Step("Left", 0);
		hover.OnVehicleUse();
		Step("Boarded again", 8);
		player.GetComponent<Health>().hp = 70f;
		ship.GetComponent<Health>().hp = 0f;
		Step("Ship at 0 hp", 1);
		IAPManager iap = Manager.Get<IAPManager>();
		Debug.Log("Price of noads: " + iap.GetProductPrice("program.noads"));
		// Store.takesPayment is still false, so Store.InitiatePurchase declines any purchase it
		// receives.
		iap.BuyProduct(new() { ID = "noads" });
		iap.RestorePurchases();
	}
}
