/*
 * Counts down before play as a coroutine started once. It waits while the tutorial is open, raises
 * screenTimerBegan, waits the given seconds of scaled time, then sets the status to INGAME and
 * raises screenTimerEnded.
 */
using UnityEngine;
using System.Collections;

public class InGameController : MonoBehaviour {

	public delegate void screenTimerBeganHandler();
	public static event screenTimerBeganHandler screenTimerBegan;

	public delegate void screenTimerEndedHandler();
	public static event screenTimerEndedHandler screenTimerEnded;

	public float seconds = 3f;

	private void Start () { StartCoroutine (countdown ()); }

	private IEnumerator countdown () {
		// Waiting at least one frame before the first check lets TutorialController's Update open
		// the tutorial before the countdown begins.
		do {
			yield return null;
		} while (TutorialController.isOpen);
		GameController.gameStatus = GameStatus.STARTING;
		if (screenTimerBegan != null) { screenTimerBegan.Invoke (); }
		for (float left = seconds; left > 0f; left -= Time.deltaTime) {
			yield return null;
		}
		GameController.gameStatus = GameStatus.INGAME;
		if (screenTimerEnded != null) { screenTimerEnded.Invoke (); }
	}
}
