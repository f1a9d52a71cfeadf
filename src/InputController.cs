/*
 * Turns touch, tilt, keyboard and gamepad input into shared static driving state (steering angle,
 * gas and brake), and relays UI button clicks as static events. Start and the DataController
 * change events pick the active ControlModeMapping, and only that mapping's UI root stays enabled.
 * Each frame, Update reads the input for the current control mode, turns the on-screen wheel and
 * redraws the slow-motion gauge from GameController's timer. Button handlers play a click sound
 * before raising their event. Timer and tutorial events from other controllers toggle the pause
 * and slow-motion widgets of the current mapping.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour {

	public delegate void slowmotionPressedHandler();
	/// <summary>
	/// These static events are raised only after a null check, so firing one with no subscribers
	/// does nothing; a static event holds a reference to each subscriber until that subscriber
	/// removes itself.
	/// </summary>
	public static event slowmotionPressedHandler slowmotionPressed;

	public delegate void pausePressedHandler();
	public static event pausePressedHandler pausePressed;

	public delegate void highScoresPressedHandler();
	public static event highScoresPressedHandler highScoresPressed;

	public delegate void settingsPressedHandler();
	public static event settingsPressedHandler settingsPressed;

	public delegate void resumePressedHandler();
	public static event resumePressedHandler resumePressed;

	public delegate void homePressedHandler();
	public static event homePressedHandler homePressed;

	public delegate void restartPressedHandler();
	public static event restartPressedHandler restartPressed;

	public Transform carContainerTransform;
	public Transform carBodyTransform;
	public ControlMode controlMode;
	public AccelerationMode accelerationMode;
	
	public ControlModeMapping[] controlModeMappings;
	/// <summary>
	/// enableSelectedControlGameObject sets this to the mapping whose control mode and acceleration
	/// mode both match; if no mapping matches, it keeps its previous value.
	/// </summary>
	public ControlModeMapping currentMapping;
	
	public GameObject steeringWheelCameraGO;
	public Transform steeringWheelTransform;

	public GameObject steeringWheelCameraGO2;
	public Transform steeringWheelTransform2;

	/// <summary>
	/// In STEERING_WHEEL mode this is moved horizontally by 120 units per unit of steering.
	/// </summary>
	public RectTransform WheelSliderTransform;

	public GameObject pauseButtonGO;
	
	/// <summary>
	/// These are static so any script can read the current input without a reference to this
	/// component; destroying the component does not clear them.
	/// </summary>
	public static bool isBrakePressed;
	public static bool isGasPressed;
	public static bool isSlowMotionActive;
	public static bool isSteerLeftPressed;
	public static bool isSteerPressed;
	public static bool isSteerRightPressed;
	
	/// <summary>
	/// Steering runs from -1 (full left) to 1 (full right); steeringAngle_temp is the separately
	/// smoothed value that turns the visual wheel in GYRO and BUTTONS modes.
	/// </summary>
	public static float steeringAngle;
	public static float steeringAngle_temp;
	private static float steeringStartPositionX;
	
	public Color slowMotionFullColor = new Color (72f, 157f, 36f);
	public Color slowMotionHalfColor = new Color (72f, 157f, 36f);
	public Color slowMotionEmptyColor = new Color (72f, 157f, 36f);

	private float steeringDeltaAngle;
	/// <summary>
	/// In GYRO mode, a tilt change smaller than this (in Input.acceleration units) is ignored; it
	/// is also the value GetSteeringAngleDelta returns when the change is large enough.
	/// </summary>
	private float DELTA_MAX = 0.015f;
	/// <summary>
	/// Holds the last accelerometer x reading that passed the DELTA_MAX threshold; the GYRO branch
	/// steers from it while the tilt moves less than that.
	/// </summary>
	private float last_steering_x;
	/// <summary>
	/// Scales tilt in GYRO mode and the steering rate in BUTTONS mode; Start and the
	/// sensitivityChanged event overwrite it from DataController.
	/// </summary>
	private float sensitivity = 0.5f;
	
	private static InputController _instance;
	
	/// <summary>
	/// The instance is found lazily with FindObjectOfType and cached; Unity's null check makes it
	/// search again after the cached object is destroyed, and it returns null when the scene has
	/// none.
	/// </summary>
	public static InputController instance {
		get {
			
			if (_instance == null) {
				_instance = FindObjectOfType<InputController>();
			}
			
			return _instance;
			
		}
	}
	
	/// <summary>
	/// Called by the brake UI control; an alpha of 0.4 dims the sprite while it is held, and
	/// brakeReleased restores full opacity. Unlike the gas handlers, this tolerates a mapping with
	/// no brake sprite.
	/// </summary>
	public void brakePressed() {
		isBrakePressed = true;
		if (currentMapping.brakeSprite != null) {
			currentMapping.brakeSprite.color = new Color (1f, 1f, 1f, 0.4f);
		}
	}
	
	public void brakeReleased () {
		isBrakePressed = false;
		if (currentMapping.brakeSprite != null) {
			currentMapping.brakeSprite.color = new Color (1f, 1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Handles both the control-change and acceleration-change events, and rereads both modes
	/// because a change to either one alone changes which mapping applies.
	/// </summary>
	private void controlOrAccelerationChanged () {
		controlMode = DataController.instance.controlMode;
		accelerationMode = DataController.instance.accelerationMode;
		enableSelectedControlGameObject ();
	}
	
	/// <summary>
	/// Clears gas and brake so a held input does not carry over into the new layout, then enables
	/// only the matching mapping's root. The slow-motion image is cached for every mapping, so
	/// Update can read it for whichever mapping becomes current; if several mappings match, the
	/// last one wins.
	/// </summary>
	private void enableSelectedControlGameObject () {
		isGasPressed = false;
		isBrakePressed = false;
		foreach (ControlModeMapping mapping in controlModeMappings) {
			mapping.slowMotionFGImage = mapping.slowMotionFGGO.GetComponent<Image> ();
			if (controlMode == mapping.controlMode && accelerationMode == mapping.accelerationMode) {
				currentMapping = mapping;
				mapping.rootGO.SetActive (true);
			} else {
				mapping.rootGO.SetActive(false);
			}
		}
		// The wheel camera is on only in STEERING_WHEEL mode.
		if (controlMode == ControlMode.STEERING_WHEEL) {
			steeringWheelCameraGO.SetActive (true);
		} else {
			steeringWheelCameraGO.SetActive (false);
		}
	}
	
	/// <summary>
	/// Assumes currentMapping has a gas sprite, since this method does not check for null.
	/// </summary>
	public void gasPressed () {
		isGasPressed = true;
		currentMapping.gasSprite.color = new Color (1f, 1f, 1f, 0.4f);
	}
	
	public void gasReleased () {
		isGasPressed = false;
		currentMapping.gasSprite.color = new Color (1f, 1f, 1f, 1f);
	}
	
	public void highScoresClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		if (highScoresPressed != null) {
			highScoresPressed.Invoke ();
		}
	}
	
	public void homeClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		if (homePressed != null) {
			homePressed.Invoke ();
		}
	}
	
	/// <summary>
	/// Mirrors OnEnable exactly; unsubscribing keeps the static events from calling into a disabled
	/// or destroyed instance.
	/// </summary>
	private void OnDisable () {
		DataController.controlChanged -= controlOrAccelerationChanged;
		DataController.accelerationChanged -= controlOrAccelerationChanged;
		DataController.sensitivityChanged -= sensitivityChanged;
		TutorialController.tutorialVisibilityChanged -= tutorialVisibilityChanged;
		InGameController.screenTimerBegan -= screenTimerBegan;
		InGameController.screenTimerEnded -= screenTimerEnded;
	}
	
	private void OnEnable () {
		DataController.controlChanged += controlOrAccelerationChanged;
		DataController.accelerationChanged += controlOrAccelerationChanged;
		DataController.sensitivityChanged += sensitivityChanged;
		TutorialController.tutorialVisibilityChanged += tutorialVisibilityChanged;
		InGameController.screenTimerBegan += screenTimerBegan;
		InGameController.screenTimerEnded += screenTimerEnded;
	}
	
	/// <summary>
	/// Acts only while the pause button is visible, so repeated clicks or Escape presses during
	/// pause do nothing. It hides the pause and slow-motion controls before raising pausePressed,
	/// then asks the SDK to show an interstitial and close the banner.
	/// </summary>
	public void pauseClicked () {
		if (pauseButtonGO.activeSelf) {
			MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
			pauseButtonGO.SetActive (false);
			currentMapping.slowMotionBGGO.SetActive (false);
			currentMapping.slowMotionFGGO.SetActive (false);
			currentMapping.slowMotionClickArea.SetActive (false);
			if (pausePressed != null) {
				pausePressed.Invoke ();
			}
			CytarenSdk.Instance.ShowInterstitial();
			CytarenSdk.Instance.CloseBanner();
		}
	}
	
	public void restartClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		if (restartPressed != null) {
			restartPressed.Invoke ();
		}
	}
	
	/// <summary>
	/// The banner comes back only outside STEERING_WHEEL mode; the pause and slow-motion widgets
	/// that pauseClicked hid are not shown again here.
	/// </summary>
	public void resumeClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		if (resumePressed != null) {
			resumePressed.Invoke ();
		}
		if (controlMode != ControlMode.STEERING_WHEEL)
		{
			CytarenSdk.Instance.ShowBanner((int)BannerPosition.TOP,(int)BannerSize.SMART);
		}
	}
	
	/// <summary>
	/// While the screen timer runs, pause and slow motion cannot be triggered because their buttons
	/// and click area are disabled.
	/// </summary>
	private void screenTimerBegan () {
		pauseButtonGO.SetActive (false);
		currentMapping.slowMotionBGGO.SetActive (false);
		currentMapping.slowMotionFGGO.SetActive (false);
		currentMapping.slowMotionClickArea.SetActive (false);
	}
	
	/// <summary>
	/// After the timer, the pause button and the slow-motion click area return, while the gauge
	/// background and fill stay hidden.
	/// </summary>
	private void screenTimerEnded () {
		pauseButtonGO.SetActive (true);
		currentMapping.slowMotionBGGO.SetActive (false);
		currentMapping.slowMotionFGGO.SetActive (false);
		currentMapping.slowMotionClickArea.SetActive (true);
	}
	
	private void sensitivityChanged (float newSensitivity) {
		sensitivity = newSensitivity;
	}
	
	public void settingsClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		if (settingsPressed != null) {
			settingsPressed.Invoke ();
		}
	}
	
	/// <summary>
	/// Unlike the menu buttons, this plays no click sound.
	/// </summary>
	public void slowmotionClicked () {
		if (slowmotionPressed != null) {
			slowmotionPressed.Invoke ();
		}
	}
	
	// Use this for initialization
	private void Start () {
		// Does the same mode lookup as controlOrAccelerationChanged and also loads the saved
		// sensitivity; until this runs, currentMapping is whatever the inspector set.
		controlMode = DataController.instance.controlMode;
		accelerationMode = DataController.instance.accelerationMode;
		enableSelectedControlGameObject ();
		sensitivity = DataController.instance.sensitivity;
	}
	
	public void steerDragged (BaseEventData pData) {
		// Horizontal drag is divided by screen width and scaled by 20, so dragging across a
		// twentieth of the screen gives full lock. For example, on a 1000 px screen a 25 px drag
		// adds 0.5. The cast returns null for event data that is not pointer data.
		steeringAngle = Mathf.Clamp (steeringAngle + (pData as PointerEventData).delta.x/Screen.width*20, -1f, 1f);
	}
	
	/// <summary>
	/// These hold flags are set by the UI buttons, true on press and false on release; Update reads
	/// them in BUTTONS and STEERING_WHEEL modes.
	/// </summary>
	public void steerLeftPressed (bool isPressed) {
		isSteerLeftPressed = isPressed;
	}

	public void steerPressed (bool isPressed) {
		isSteerPressed = isPressed;
	}

	public void steerRightPressed (bool isPressed) {
		isSteerRightPressed = isPressed;
	}
	
	/// <summary>
	/// BACK and HOOD swap with each other, and any other camera mode is set to TOP. Rerunning the
	/// layout setup also clears gas and brake.
	/// </summary>
	public void toggleCamera () {
		if (DataController.instance.cameraMode == CameraMode.BACK) {
			DataController.instance.cameraMode = CameraMode.HOOD;
			enableSelectedControlGameObject ();
		} else if (DataController.instance.cameraMode == CameraMode.HOOD) {
			DataController.instance.cameraMode = CameraMode.BACK;
			enableSelectedControlGameObject ();
		} else {
			DataController.instance.cameraMode = CameraMode.TOP;
			enableSelectedControlGameObject ();
		}
	}
	
	/// <summary>
	/// Cycles GYRO to BUTTONS to STEERING_WHEEL and back to GYRO; any other mode, such as JOYSTICK,
	/// goes to GYRO. It also clears gas and brake through the layout setup.
	/// </summary>
	public void Controltoggle () {
		if (DataController.instance.controlMode == ControlMode.GYRO) {
			DataController.instance.controlMode = ControlMode.BUTTONS;
			enableSelectedControlGameObject ();
		} else if (DataController.instance.controlMode == ControlMode.BUTTONS) {
			DataController.instance.controlMode = ControlMode.STEERING_WHEEL;
			enableSelectedControlGameObject ();
		} else {
			DataController.instance.controlMode = ControlMode.GYRO;
			enableSelectedControlGameObject ();
		}
	}
	
	/// <summary>
	/// The CONTROLS step shows the pause button and the slow-motion click area. The SLOWMOTION step
	/// only hides the pause button and leaves the slow-motion widgets as they are. Any other step
	/// hides pause but keeps the click area active.
	/// </summary>
	private void tutorialVisibilityChanged (TutorialStep step) {
		if (step == TutorialStep.CONTROLS) {
			pauseButtonGO.SetActive (true);
			currentMapping.slowMotionBGGO.SetActive (false);
			currentMapping.slowMotionFGGO.SetActive (false);
			currentMapping.slowMotionClickArea.SetActive (true);
		} else if (step == TutorialStep.SLOWMOTION) {
			pauseButtonGO.SetActive (false);
		} else {
			pauseButtonGO.SetActive (false);
			currentMapping.slowMotionBGGO.SetActive (false);
			currentMapping.slowMotionFGGO.SetActive (false);
			currentMapping.slowMotionClickArea.SetActive (true);
		}
	}
	
	/// <summary>
	/// If accelerometer x has moved at least DELTA_MAX since the recorded value, it records the new
	/// tilt and returns DELTA_MAX; otherwise it returns 0 and leaves the record unchanged. For
	/// example, with 0.10 recorded, a reading of 0.11 returns 0 and keeps 0.10, while 0.12 returns
	/// 0.015 and records 0.12.
	/// </summary>
	public float GetSteeringAngleDelta() {
		float delta = 0f;
		
		if (Mathf.Abs(Input.acceleration.x-last_steering_x) >= DELTA_MAX) {
			delta = DELTA_MAX;
		} else {
			return 0f;
		}
		last_steering_x = Input.acceleration.x;
		return delta;
	}
	
	private void Update () {
		// C is a keyboard shortcut for the camera toggle.
		if (Input.GetKeyDown(KeyCode.C)){
			toggleCamera();
		}
		// Escape closes the topmost layer in priority order: an open tutorial first, then game
		// over (which goes home), then pause (which resumes); otherwise it pauses.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (TutorialController.isOpen)
			{
				TutorialController.closeActiveTutorial();
			}
			else if (GameOverController.isOpen)
			{
				homeClicked();
			}
			else if (PauseController.isOpen)
			{
				resumeClicked();
			}
			else {
				pauseClicked();
			}
		}
		// JOYSTICK mode reads Unity's Horizontal and Vertical axes every frame, overriding any
		// touch state. With AUTO acceleration, gas stays on, and pulling the Vertical axis back
		// sets brake as well.
		if (controlMode == ControlMode.JOYSTICK) {
			steeringAngle = Input.GetAxis("Horizontal");
			if (Input.GetKeyDown (KeyCode.Space) && slowmotionPressed != null) {
				slowmotionPressed.Invoke ();
			}
			if (accelerationMode == AccelerationMode.AUTO || Input.GetAxis ("Vertical") > 0) {
				isGasPressed = true;
			} else {
				isGasPressed = false;
			}
			if (Input.GetAxis ("Vertical") < 0) {
				isBrakePressed = true;
			} else {
				isBrakePressed = false;
			}
		} else if (controlMode == ControlMode.GYRO) {
			// Both values follow accelerometer x times sensitivity, clamped to ±1, but only when
			// the tilt has moved past the threshold; otherwise the last recorded tilt is reused,
			// so jitter smaller than DELTA_MAX leaves the angle unchanged. With sensitivity 0.5, a
			// tilt of 0.6 gives 0.3.
			float deltaAngle = GetSteeringAngleDelta();
			if (deltaAngle >= DELTA_MAX) {
				steeringAngle = Mathf.Clamp (Input.acceleration.x*sensitivity, -1f, 1f);
				steeringAngle_temp = Mathf.Clamp (Input.acceleration.x*sensitivity, -1f, 1f);
			} else {
				steeringAngle = Mathf.Clamp (last_steering_x*sensitivity, -1f, 1f);
				steeringAngle_temp = Mathf.Clamp (last_steering_x*sensitivity, -1f, 1f);
			}

			// The visual wheel keeps a fixed 25 degree x tilt and rolls 38 degrees per unit of
			// steering, so full lock is 38 degrees.
			steeringWheelTransform.localEulerAngles = new Vector3 (25, 0f, -38*steeringAngle_temp);
			// In AUTO mode gas is forced on here but never cleared in this branch; it only goes
			// false through gasReleased or a layout change.
			if (accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		} else if (controlMode == ControlMode.BUTTONS) {

			// While a button is held, steeringAngle moves toward full lock at 2 × sensitivity per
			// second (1 per second at the default 0.5), and on release it returns to center at 20
			// per second. The visual value is clamped to the pressed side, so pressing left while
			// it shows right jumps it straight to 0; with no button held it returns to center at 2
			// per second.
			if (isSteerLeftPressed) {
				steeringAngle = Mathf.MoveTowards (steeringAngle, -1f, 2f * sensitivity * Time.deltaTime);
				steeringAngle_temp = Mathf.Clamp(steeringAngle_temp + -1.2f*Time.deltaTime, -1f, 0f);
			} else if (isSteerRightPressed) {
				steeringAngle = Mathf.MoveTowards (steeringAngle, 1f, 2f * sensitivity * Time.deltaTime);
				steeringAngle_temp = Mathf.Clamp(steeringAngle_temp + 1.2f*Time.deltaTime, 0f, 1f);
			} else {
				steeringAngle = Mathf.MoveTowards (steeringAngle, 0f, 20f * Time.deltaTime);
				steeringAngle_temp = Mathf.MoveTowards(steeringAngle_temp, 0f, 2.0f*Time.deltaTime);
			}
			steeringWheelTransform.localEulerAngles = new Vector3 (25, 0f, -38*steeringAngle_temp);
			if (accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		} else if (controlMode == ControlMode.STEERING_WHEEL) {
			// steerDragged sets the angle; when the wheel is not held, it recenters at 5 per
			// second, so a return from full lock takes 0.2 s.
			if (!isSteerPressed) {
				steeringAngle = Mathf.MoveTowards (steeringAngle, 0f, 5f*Time.deltaTime);
			}
			steeringWheelTransform.localEulerAngles = new Vector3 (25, 0f, -38*steeringAngle);
			// The slider offset is 120 × angle, so half left gives -60.
			WheelSliderTransform.anchoredPosition = new Vector2(120f*steeringAngle, 0f);
			if (accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		}
		
		
		// Only the gauge update is skipped when the mapping has no slow-motion image; steering has
		// already been handled above.
		if (currentMapping.slowMotionFGImage == null) {
			return;
		}
		
		// Let f = timeLeft / totalTime; the fill is 0.734 × f, so a full gauge shows 0.734 and a
		// half-full one shows 0.367.
		currentMapping.slowMotionFGImage.fillAmount = 0.734f*GameController.slowmotionTimeLeft/GameController.slowmotionTotalTime;
		// The colour blends empty to half over the lower half of f and half to full over the upper
		// half, each remapped to 0–1. For example, f = 0.25 gives t = 0.5 between empty and half,
		// and f = 0.75 gives t = 0.5 between half and full.
		if (GameController.slowmotionTimeLeft/GameController.slowmotionTotalTime < 0.5f) {
			currentMapping.slowMotionFGImage.color = Color.Lerp (slowMotionEmptyColor, slowMotionHalfColor, GameController.slowmotionTimeLeft/GameController.slowmotionTotalTime*2);
		} else {
			currentMapping.slowMotionFGImage.color = Color.Lerp (slowMotionHalfColor, slowMotionFullColor, (GameController.slowmotionTimeLeft*2/GameController.slowmotionTotalTime) - 1);
		}
	}
}
