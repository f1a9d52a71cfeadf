/*
 * Pauses on the pause input by showing its panel and freezing time, and restores both on resume;
 * other scripts read the static isOpen.
 */
using UnityEngine;

public class PauseController : MonoBehaviour {

	public static bool isOpen;

	public GameObject container;

	private float timeScale = 1f;

	private void Awake () { isOpen = false; }

	private void OnEnable () {
		InputController.pausePressed += pausePressed;
		InputController.resumePressed += resumePressed;
	}

	private void OnDisable () {
		InputController.pausePressed -= pausePressed;
		InputController.resumePressed -= resumePressed;
	}

	private void pausePressed () {
		isOpen = true;
		container.SetActive (true);
		// Saves the current scale, for example 0.5 during slow motion, so resuming returns to it
		// rather than to 1.
		timeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	private void resumePressed () {
		isOpen = false;
		container.SetActive (false);
		Time.timeScale = timeScale;
	}
}
