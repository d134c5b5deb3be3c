/*
 * A boat the player drives with an orbiting follow camera and arms the cannon groups under it
 * while aboard. Entering takes the player's child camera, turns off its Animator and builds a
 * free-rotation camera around the ship. One second later the survival gameplay state switches to
 * vehicle mode and the cannons activate. StopUsing undoes these steps. Each frame the ship checks
 * its Health first and destroys itself when dead. The free camera steps in Update and smooths its
 * motion in FixedUpdate.
 */
using System.Collections;
using Common.Managers;
using Gameplay;
using States;
using UnityEngine;

public class Ship : Boat
{
	public bool hasCrosshair;

	private GameObject cameraFollower;

	private Transform oldCameraParent;

	public FreeRotationFollowCamera.CameraConfig cameraConfig = new FreeRotationFollowCamera.CameraConfig
	{
		cameraAutoAngleSpeed = 0f,
		cameraAutoSmoothSpeed = 0f,
		cameraManualAngleSpeed = 30f,
		cameraManualSmoothSpeed = 5f,
		distance = 5f,
		lookAtOffset = new Vector3(0f, 2f, 0f),
		startYAngle = 0f,
		steadyAfterTouchDuration = 0.25f,
		steadyAfterTouchSmoothDuration = 2f,
		xAngle = 20f
	};

	private FreeRotationFollowCamera freeCamera;

	public ShipCannonGroup[] weapons { get; protected set; }

	private Health health;

	private void Awake()
	{
		// Cannon groups are collected once here, so groups added later are never activated or
		// deactivated.
		weapons = gameObject.GetComponentsInChildren<ShipCannonGroup>();
		health = GetComponentInParent<Health>();
	}

	public override void VehicleActivate(GameObject player)
	{
		base.VehicleActivate(player);
		CreateCamera();
		StartCoroutine(ActivateAfter(1f));
	}

	private IEnumerator ActivateAfter(float s)
	{
		yield return new WaitForSeconds(s);
		// StopUsing clears freeCamera, so leaving during the one-second wait skips every entry
		// step here.
		if (freeCamera == null)
		{
			yield break;
		}
		SurvivalGameplayState survival = Manager.Get<StateMachineManager>().currentState as SurvivalGameplayState;
		survival.EnableDigAndAdd(false);
		survival.EnteredVehicle(this);
		EnablePlayerScripts(player, false);
		survival.GetConnector().shootingPanel.SetActive(true);
		survival.UpdateLeftRightButtonAvaibility();
		player.GetComponent<ArmedPlayer>().OnVehicleEnter(this);
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].ActiveCannons();
		}
	}

	public override void StopUsing()
	{
		base.StopUsing();
		cameraFollower.transform.SetParent(oldCameraParent);
		Destroy(cameraFollower.GetComponent<SmoothFollow2>());
		cameraFollower.GetComponent<Animator>().enabled = true;
		freeCamera = null;
		EnablePlayerScripts(player, true);
		player.SetActive(true);
		SurvivalGameplayState survival = Manager.Get<StateMachineManager>().GetStateInstance(typeof(SurvivalGameplayState)) as SurvivalGameplayState;
		survival.EnableDigAndAdd(true);
		survival.EnableMoveModeChange(true, false);
		survival.ExitVehicle();
		for (int j = 0; j < weapons.Length; j++)
		{
			weapons[j].DeactiveCannons();
		}
	}

	private void CreateCamera()
	{
		vehicleCamera = player.GetComponentInChildren<Camera>();
		cameraFollower = vehicleCamera.gameObject;
		cameraFollower.GetComponent<Animator>().enabled = false;
		// Saved so StopUsing can put the camera back under its former parent.
		oldCameraParent = cameraFollower.transform.parent;
		GameUI.SimpleRepeatButton cameraButton = player.GetComponentInChildren<GameUI.MouseLookController>().cameraButton;
		freeCamera = new FreeRotationFollowCamera(cameraConfig, transform, cameraFollower.transform, cameraButton);
		SetVehicleFov();
	}

	protected override void Update()
	{
		// The death check runs before base.Update, so a dead ship does no further movement.
		if (health.IsDead())
		{
			Die();
			return;
		}
		base.Update();
		if (freeCamera != null)
		{
			// Turned off again every frame while the free camera moves the camera transform.
			cameraFollower.GetComponent<Animator>().enabled = false;
			freeCamera.Update();
		}
	}

	private void Die()
	{
		// A PlayerMovement under the ship means the player is still aboard. The hover action fires
		// and the player loses maxHp in hp.
		if (GetComponentInChildren<Uniblocks.PlayerMovement>() != null)
		{
			player.GetComponentInParent<Uniblocks.CameraEventsSender>().GetHoverAction<Uniblocks.VehicleHoverAction>().OnVehicleUse();
			player.GetComponent<Health>().hp -= player.GetComponent<Health>().maxHp;
		}
		// The Health may sit on a parent, and that whole object is destroyed.
		Destroy(health.gameObject);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (freeCamera != null)
		{
			freeCamera.FixedSmoothMove();
		}
	}
}
