/*
 * xUnit tests that build a fresh scene through Example.LayOutScene and advance it in 0.125 s
 * frames. Vehicle tests board and leave through the hover action and check the camera, UI panels
 * and controls. Store tests set prices and Store.takesPayment, then check prices, ownership,
 * restores and log lines. Engine and store state is static and shared, so parallel runs are
 * disabled and each test starts with a new game name and cleared axes.
 */
using System;
using System.IO;
using Common.Managers;
using Gameplay;
using States;
using Uniblocks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	GameObject player;
	Ship ship;
	Transform camera;
	IAPManager iap;
	/// <summary>
	/// A new name per test keeps this test's entries in the static Store.prices apart from other
	/// tests' entries.
	/// </summary>
	string game = Guid.NewGuid().ToString();
	StringWriter log = new();
	int bought;

	public GameTests() {
		(player, ship) = Example.LayOutScene(game);
		Store.prices[game + ".coins"] = "1";
		Store.prices[game + ".noads"] = "3";
		Store.takesPayment = false;
		Input.axes.Clear();
		camera = player.GetComponentInChildren<Camera>().transform;
		iap = Manager.Get<IAPManager>();
		iap.onPurchaseSuccesful += (sender, e) => bought++;
		// Debug.Log writes to Console, so redirecting it lets the tests match the logged text.
		Console.SetOut(log);
	}

	/// <summary>
	/// Runs ceil(seconds / 0.125) frames: Run(0.875) is 7 frames and Run(1) is 8. Sums of 0.125 are
	/// exact in float, so the count is exact.
	/// </summary>
	void Run(float seconds) {
		for (float t = 0; t < seconds; t += Time.deltaTime) {
			Loop.RunFrame();
		}
	}

	void UseVehicle() => player.GetComponent<CameraEventsSender>().GetHoverAction<VehicleHoverAction>().OnVehicleUse();
	void Buy(string id) => iap.BuyProduct(new() { ID = id });

	/// <summary>
	/// One frame runs each manager's Start, which calls Init; prices read empty before this.
	/// </summary>
	void StartStore() {
		Run(0.125f);
		Store.takesPayment = true;
	}

	/// <summary>
	/// Nine flags, each true when the on-foot condition holds: dig/add, move-mode and left-right
	/// buttons shown, shooting panel hidden, movement enabled, cannon group 1 off, no parent,
	/// animator on, field of view 60.
	/// </summary>
	bool[] OnFoot() {
		SurvivalGameplayStateConnector ui = ((SurvivalGameplayState)Manager.Get<StateMachineManager>().currentState).GetConnector();
		return new[] { ui.digAndAddButtons.activeSelf, ui.moveModeButton.activeSelf, ui.leftRightButtons.activeSelf, !ui.shootingPanel.activeSelf,
			player.GetComponent<PlayerMovement>().enabled, !ship.weapons[1].enabled, player.transform.parent == null,
			camera.GetComponent<Animator>().enabled, camera.GetComponent<Camera>().fieldOfView == 60f };
	}

	[Fact]
	public void BoardingMovesTheCameraAtOnceAndHandsOverControlsAfterOneSecond() {
		UseVehicle();
		Run(0.875f);
		// After 7 frames the camera already sits near z -4.7, but controls hand over only on the
		// eighth frame.
		Assert.Equal(-4.7, camera.position.z, 1);
		Assert.Equal(new[] { true, true, true, true, true, true, false, false, false }, OnFoot());
		Run(0.125f);
		Assert.DoesNotContain(true, OnFoot());
		Assert.Same(ship.weapons, player.GetComponent<ArmedPlayer>().weapons);
	}

	[Fact]
	public void SailingMovesAndTurnsTheShipWhileTheCameraFollows() {
		UseVehicle();
		Input.axes["Vertical"] = Input.axes["Horizontal"] = 1f;
		camera.GetComponent<GameUI.SimpleRepeatButton>().pressed = true;
		Run(2);
		Assert.True(ship.transform.position.z > 3f && ship.transform.forward.x > 0.8f && camera.position.x < ship.transform.position.x - 1f);
		camera.GetComponent<GameUI.SimpleRepeatButton>().pressed = false;
		Run(2);
		float held = camera.position.x - ship.transform.position.x;
		Run(1);
		Assert.Equal(held, camera.position.x - ship.transform.position.x, 3);
	}

	[Fact]
	public void LeavingGivesBackTheCameraControlsAndButtons() {
		UseVehicle();
		Run(1);
		// Leave, board, leave: the toggle ends on foot.
		UseVehicle();
		UseVehicle();
		UseVehicle();
		Run(1);
		Assert.DoesNotContain(false, OnFoot());
		// After leaving, the ship's death must neither move the camera nor change the player's hp.
		camera.position = new Vector3();
		ship.GetComponent<Health>().hp = 0f;
		Run(0.125f);
		Assert.Equal((0f, 100f), (camera.position.y, player.GetComponent<Health>().hp));
	}

	[Fact]
	public void ShipAtZeroHpPutsThePlayerOffAndLeavesTheScene() {
		UseVehicle();
		player.GetComponent<Health>().hp = 70f;
		ship.GetComponent<Health>().hp = 0f;
		Run(0.25f);
		Assert.DoesNotContain(false, OnFoot());
		// 70 hp ending at -30 means exactly 100 was taken.
		Assert.Equal(-30f, player.GetComponent<Health>().hp);
	}

	[Fact]
	public void StartUpPricesTheProductsAndCountsWhatTheStoreHoldsReceiptsFor() {
		Assert.Equal("", iap.GetProductPrice(game + ".noads"));
		StartStore();
		Assert.Equal(("3", ""), (iap.GetProductPrice(game + ".noads"), iap.GetProductPrice("noads")));
		Buy("coins");
		Buy("noads");
		iap.ReInitializePurchasing();
		Assert.Equal((2, 1), (iap.AmountOfOwnedProduct("coins"), iap.AmountOfOwnedProduct("noads")));
		iap.productsList = new();
		iap.ReInitializePurchasing();
		Assert.Contains("OnInitializeFailed", log.ToString());
	}

	[Fact]
	public void PurchaseIsDeclinedUnlessTheStoreTakesPayment() {
		Store.takesPayment = true;
		Buy("noads");
		Store.prices.Remove(game + ".coins");
		StartStore();
		Buy("coins");
		Store.takesPayment = false;
		Buy("noads");
		// This receipt was never issued by Store, so validation fails and "Invalid receipt" must
		// appear in the log.
		iap.ProcessPurchase(new() { purchasedProduct = new() { definition = new() { id = game + ".noads" }, receipt = "forged" } });
		Assert.False(iap.IsProductOwned("noads") || iap.IsProductOwned("coins"));
		Store.takesPayment = true;
		Buy("noads");
		Assert.True(iap.IsProductOwned(new IAPProductInfo { ID = "noads" }) && bought == 1);
		Assert.Matches("Not initialized(.|\n)*not available(.|\n)*Declined(.|\n)*PaymentInit noads(.|\n)*Invalid receipt(.|\n)*PaymentSuccess noads", log.ToString());
	}

	[Fact]
	public void RestoreRunsOnApplePlatformsOnly() {
		StartStore();
		Buy("noads");
		iap.SetAmountOfOwnedProductInPlayerPrefs("noads", 0);
		iap.RestorePurchases();
		Assert.False(iap.IsProductOwned("noads"));
		// The platform is static, so it is set back before asserting to keep later tests on Linux.
		Application.platform = RuntimePlatform.IPhonePlayer;
		iap.RestorePurchases();
		Application.platform = RuntimePlatform.LinuxPlayer;
		Assert.True(iap.IsProductOwned("noads"));
	}

	[Fact]
	public void AddedProductsAreSoldWithTheStoresPrice() {
		StartStore();
		Store.prices[game + ".gems"] = "2";
		// The price for game + ".gems" is set before the product is added, so it is known at
		// re-initialization.
		iap.AddProductsToIAP(new() { new() { ID = "gems" } });
		Buy("gems");
		Assert.True(iap.GetProductPrice(game + ".gems") == "2" && iap.IsProductOwned("gems"));
	}
}
