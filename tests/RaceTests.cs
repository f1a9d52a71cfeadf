/*
 * Drives the scene Program.Race builds and checks layouts, steering, pedals, camera, pause and
 * ads, events, Escape, slow motion, tutorial, track and night light. Assertions read static input
 * and game state directly, and Layout names the active layout roots.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Host;

public class RaceTests {
	static InputController hud => InputController.instance;
	static string Layout () => string.Join (" ", hud.controlModeMappings.Where (m => m.rootGO.activeSelf).Select (m => m.rootGO.name));

	[Fact]
	public void LayoutFollowsSavedAndChangedModes () {
		Race (ControlMode.STEERING_WHEEL, AccelerationMode.MANUAL);
		Assert.Equal ("STEERING_WHEEL_MANUAL", Layout ());
		Assert.True (Shown ("steeringWheelCamera"));
		// Changing the modes switches the layout with no frame run.
		DataController.instance.controlMode = ControlMode.JOYSTICK;
		DataController.instance.accelerationMode = AccelerationMode.AUTO;
		Assert.Equal ("JOYSTICK_AUTO", Layout ());
		Assert.False (Shown ("steeringWheelCamera"));
	}

	[Fact]
	public void ControlToggleCyclesAndSaves () {
		Race ();
		// Select is lazy, so Controltoggle runs as Assert.Equal reads the sequence. From GYRO the
		// cycle passes over JOYSTICK.
		var seen = Enumerable.Range (0, 3).Select (_ => { hud.Controltoggle (); return DataController.instance.controlMode + ":" + Layout (); });
		Assert.Equal (new[] { "BUTTONS:BUTTONS_AUTO", "STEERING_WHEEL:STEERING_WHEEL_AUTO", "GYRO:GYRO_AUTO" }, seen);
	}

	[Fact]
	public void KeyCTogglesCameraWhichFollowsTheCar () {
		Race ();
		CarController.instance.transform.position = new Vector3 (0f, 0f, 50f);
		Press (KeyCode.C);
		Assert.Equal ((CameraMode.HOOD, 50.5f), (DataController.instance.cameraMode, CameraController.instance.cameraNearLimit));
		Press (KeyCode.C);
		Assert.Equal (CameraMode.BACK, DataController.instance.cameraMode);
	}

	[Fact]
	public void JoystickSteersByAxesWithPedalsAndSpace () {
		Race (ControlMode.JOYSTICK, AccelerationMode.MANUAL);
		Input.axes["Horizontal"] = -0.6f;
		Input.axes["Vertical"] = -1f;
		// Horizontal -0.6 is taken as the angle as it is. Vertical -1 means brake without gas.
		Press (KeyCode.Space);
		Assert.Equal ((-0.6f, false, true, true), (InputController.steeringAngle, InputController.isGasPressed, InputController.isBrakePressed, InputController.isSlowMotionActive));
	}

	[Fact]
	public void GyroSteersByTiltTimesSensitivityAndTurnsTheWheel () {
		Race ();
		Input.acceleration = new Vector3 (0.8f, 0f, 0f);
		Frames (1);
		// The 0.8 tilt is halved with no sensitivity saved, and the wheel's z is -38 times the
		// angle.
		Assert.Equal ((0.4, -15.2, true), (R (InputController.steeringAngle), R (hud.steeringWheelTransform.localEulerAngles.z), InputController.isGasPressed));
	}

	[Fact]
	public void ButtonsRampTheAngleAndCentreOnRelease () {
		Race (ControlMode.BUTTONS);
		hud.steerRightPressed (true);
		Frames (10);
		// Ten 0.02 s frames reach 0.2, which is 0.02 a frame.
		Assert.Equal (0.2f, InputController.steeringAngle, 4);
		hud.steerRightPressed (false);
		Frames (1);
		Assert.Equal (0f, InputController.steeringAngle);
	}

	[Fact]
	public void SteeringWheelTurnsByDragAndCentresWhenLetGo () {
		Race (ControlMode.STEERING_WHEEL);
		hud.steerPressed (true);
		hud.steerDragged (new PointerEventData { delta = new Vector2 (32f, 0f) });
		Frames (1);
		Assert.Equal (60f, hud.WheelSliderTransform.anchoredPosition.x, 4);
		hud.steerPressed (false);
		Frames (1);
		Assert.Equal (0.4f, InputController.steeringAngle, 4);
	}

	[Fact]
	public void PedalsSetTheirFlagsAndDimTheirSprites () {
		Race (ControlMode.BUTTONS, AccelerationMode.MANUAL);
		var m = hud.currentMapping;
		hud.gasPressed ();
		hud.brakePressed ();
		hud.gasReleased ();
		// A pressed pedal's sprite drops to alpha 0.4 and returns to 1 on release.
		Assert.Equal ((false, true, 1f, 0.4f), (InputController.isGasPressed, InputController.isBrakePressed, m.gasSprite.color.a, m.brakeSprite.color.a));
		hud.gasPressed ();
		hud.brakeReleased ();
		Assert.Equal ((true, false, 0.4f, 1f), (InputController.isGasPressed, InputController.isBrakePressed, m.gasSprite.color.a, m.brakeSprite.color.a));
	}

	[Fact]
	public void SensitivityIsReadAtStartAndFollowsChanges () {
		// Uses Load so the sensitivity pref is saved before the first frame. 1 × 0.8 = 0.8, then
		// 0.5 × 0.25 = 0.125.
		Load (Program.Race, "tutorialDone", 1);
		PlayerPrefs.SetFloat ("sensitivity", 0.8f);
		Input.acceleration = new Vector3 (1f, 0f, 0f);
		Frames (1);
		Assert.Equal (0.8f, InputController.steeringAngle, 4);
		DataController.instance.sensitivity = 0.25f;
		Input.acceleration = new Vector3 (0.5f, 0f, 0f);
		Frames (1);
		Assert.Equal (0.125f, InputController.steeringAngle, 4);
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestoresIt () {
		Race ();
		int ads = CytarenSdk.Instance.interstitials;
		hud.pauseClicked ();
		// 155 frames, 3.1 s, pass the start countdown. After both clicks the pause is expected
		// open with exactly one more interstitial.
		Frames (155);
		hud.pauseClicked ();
		Assert.Equal ((true, true, false, false, 0f, ads + 1), (PauseController.isOpen, Shown ("pauseScreen"), hud.pauseButtonGO.activeSelf, CytarenSdk.Instance.bannerShown, Time.timeScale, CytarenSdk.Instance.interstitials));
		hud.resumeClicked ();
		Assert.Equal ((false, false, true, 1f, "click"), (PauseController.isOpen, Shown ("pauseScreen"), CytarenSdk.Instance.bannerShown, Time.timeScale, Sound (1)));
		// In a fresh race, resuming without a pause is expected not to bring the banner back.
		Race (ControlMode.STEERING_WHEEL);
		CytarenSdk.Instance.CloseBanner ();
		hud.resumeClicked ();
		Assert.False (CytarenSdk.Instance.bannerShown);
	}

	[Fact]
	public void ButtonsClickAndRaiseTheirEvents () {
		Race ();
		string raised = "";
		InputController.homePressed += () => raised += "home ";
		InputController.restartPressed += () => raised += "restart ";
		InputController.settingsPressed += () => raised += "settings ";
		InputController.highScoresPressed += () => raised += "highscores";
		hud.homeClicked ();
		hud.restartClicked ();
		hud.settingsClicked ();
		hud.highScoresClicked ();
		Assert.Equal (("home restart settings highscores", "click"), (raised, Sound (1)));
	}

	[Fact]
	public void EscapeClosesTutorialElseGoesHomeOnGameOverElseResumesElsePauses () {
		// Escape closes the first tutorial panel and then the second. After the countdown it
		// pauses and then resumes. With the game-over flag set, it raises homePressed instead.
		Race (tutorial: true);
		Press (KeyCode.Escape);
		Assert.True (Shown ("slowmotionTutorial"));
		Press (KeyCode.Escape);
		Frames (155);
		Press (KeyCode.Escape);
		Assert.True (PauseController.isOpen);
		Press (KeyCode.Escape);
		Assert.False (PauseController.isOpen);
		bool home = false;
		InputController.homePressed += () => home = true;
		// Cleared before the assert so a failure cannot leave the static flag set.
		GameOverController.isOpen = true;
		Press (KeyCode.Escape);
		GameOverController.isOpen = false;
		Assert.True (home && !PauseController.isOpen);
	}

	[Fact]
	public void SlowMotionRunsWhileTimeIsLeftAndColoursTheMeter () {
		Race ();
		var meter = hud.currentMapping.slowMotionFGImage;
		hud.slowmotionClicked ();
		Frames (100);
		// After 100 frames, 2 s, the timescale is 0.5 and 4.0 is left. A second click restores 1.
		Assert.Equal ((0.5, 4.0, 0.587, 0.4), (R (Time.timeScale), R (GameController.slowmotionTimeLeft), R (meter.fillAmount), R (meter.color.r)));
		hud.slowmotionClicked ();
		Assert.Equal (1f, Time.timeScale);
		hud.slowmotionClicked ();
		// Draining the time turns the meter toward the empty colour. At 0 left, slow motion stops
		// and a click cannot restart it.
		Frames (300);
		Assert.Equal ((1.0, 0.4), (R (meter.color.r), R (meter.color.g)));
		Frames (200);
		Assert.Equal ((false, 0f, 1f), (InputController.isSlowMotionActive, GameController.slowmotionTimeLeft, Time.timeScale));
		hud.slowmotionClicked ();
		Assert.False (InputController.isSlowMotionActive);
	}

	[Fact]
	public void TutorialAndCountdownShowAndHideTheHud () {
		Race (tutorial: true);
		var clickArea = hud.currentMapping.slowMotionClickArea;
		Assert.True (Shown ("controlsTutorial") && hud.pauseButtonGO.activeSelf && clickArea.activeSelf);
		TutorialController.closeActiveTutorial ();
		Assert.True (Shown ("slowmotionTutorial") && !hud.pauseButtonGO.activeSelf);
		TutorialController.closeActiveTutorial ();
		Frames (1);
		Assert.False (TutorialController.isOpen || Shown ("slowmotionTutorial") || hud.pauseButtonGO.activeSelf || clickArea.activeSelf);
		// The HUD hides during the countdown and returns once the status is INGAME.
		Frames (155);
		Assert.True (GameController.gameStatus == GameStatus.INGAME && hud.pauseButtonGO.activeSelf && clickArea.activeSelf);
		// Program.Race skips Host.Load, so prefs survive and the finished tutorial is expected to
		// stay closed.
		Scene.Unload ();
		Program.Race ();
		Frames (1);
		Assert.False (TutorialController.isOpen);
	}

	[Fact]
	public void TrackIsLaidAheadOfTheCarAndRecycledBehindTheCamera () {
		Race ();
		var level = LevelController.instance;
		Assert.Equal ((level.fogColor, level.lightmapTexture), (RenderSettings.fogColor, LightmapSettings.lightmaps[0].lightmapFar));
		Assert.Equal ("straight curve straight straight curve straight", string.Join (" ", level.activeTiles.Take (6).Select (t => t.name)));
		// 15 tiles sit 20 apart, from -1 × 20 = -20 to 13 × 20 = 260.
		Assert.Equal (Enumerable.Range (-1, 15).Select (i => i * 20f), level.activeTiles.Select (t => t.transform.position.z));
		Assert.Equal (15, level.activeTiles.Distinct ().Count ());
		// With the car at z 100, the first active tile moves to 80. resetLevel puts every usable
		// tile at -2000.
		CarController.instance.transform.position = new Vector3 (0f, 0f, 100f);
		Frames (1);
		Assert.Equal (80f, level.activeTiles[0].transform.position.z);
		level.resetLevel ();
		Assert.All (level.usableTiles, t => Assert.Equal (-2000f, t.transform.position.z));
	}

	[Fact]
	public void NightLightIsOnInTheCitynightRaceOnly () {
		// Set inside the action, since Load first resets it to "".
		Load (() => { ApplicationController.selectedLevel = "citynight"; Program.Race (); });
		Assert.True (Shown ("light"));
		Race ();
		Assert.False (Shown ("light"));
	}
}
