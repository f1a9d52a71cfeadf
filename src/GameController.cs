/*
 * Runs a slow-motion budget. A slow-motion press turns half-speed time on while seconds remain, or
 * turns it off if it is already on. Update drains the shared budget and switches slow motion off
 * when it reaches zero.
 */
using UnityEngine;

public enum GameStatus { STARTING, INGAME }

public class GameController : MonoBehaviour {

	public static GameStatus gameStatus;
	public static float slowmotionTotalTime = 5f;
	public static float slowmotionTimeLeft;

	private void Awake () {
		gameStatus = GameStatus.STARTING;
		slowmotionTimeLeft = slowmotionTotalTime;
		setSlowMotion (false);
	}

	private void OnEnable () { InputController.slowmotionPressed += slowmotionPressed; }

	private void OnDisable () { InputController.slowmotionPressed -= slowmotionPressed; }

	private void slowmotionPressed () { setSlowMotion (!InputController.isSlowMotionActive && slowmotionTimeLeft > 0f); }

	private void setSlowMotion (bool active) {
		InputController.isSlowMotionActive = active;
		Time.timeScale = active ? 0.5f : 1f;
	}

	private void Update () {
		if (InputController.isSlowMotionActive) {
			// deltaTime is already halved by timeScale, so the 5-second budget lasts about 10 real
			// seconds.
			slowmotionTimeLeft = Mathf.Max (slowmotionTimeLeft - Time.deltaTime, 0f);
			if (slowmotionTimeLeft == 0f) {
				setSlowMotion (false);
			}
		}
	}
}
