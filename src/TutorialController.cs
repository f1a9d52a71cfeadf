/*
 * Shows the tutorial panels in order, once per save. On the first Update, it opens the CONTROLS
 * panel unless tutorialDone is set. Each closeActiveTutorial call hides the current panel and
 * shows the next one, and marks tutorialDone after the last. InGameController waits on the static
 * isOpen.
 */
using UnityEngine;

public enum TutorialStep { CONTROLS, SLOWMOTION }

public class TutorialController : MonoBehaviour {

	public delegate void tutorialVisibilityChangedHandler(TutorialStep step);
	public static event tutorialVisibilityChangedHandler tutorialVisibilityChanged;

	public static bool isOpen;

	public GameObject[] stepPanels;

	private TutorialStep activeStep;
	private bool begun;
	private static TutorialController _instance;

	public static TutorialController instance { get { if (_instance == null) { _instance = FindObjectOfType<TutorialController>(); } return _instance; } }

	public static void closeActiveTutorial () {
		instance.stepPanels [(int)instance.activeStep].SetActive (false);
		// Steps map to stepPanels by enum order. With 2 panels, closing CONTROLS (0) shows
		// SLOWMOTION (1), and closing that clears isOpen.
		if ((int)instance.activeStep + 1 < instance.stepPanels.Length) {
			instance.show (instance.activeStep + 1);
		} else {
			isOpen = false;
			PlayerPrefs.SetInt ("tutorialDone", 1);
		}
	}

	private void show (TutorialStep step) {
		activeStep = step;
		isOpen = true;
		stepPanels [(int)step].SetActive (true);
		if (tutorialVisibilityChanged != null) { tutorialVisibilityChanged.Invoke (step); }
	}

	private void Awake () { isOpen = false; }

	private void Update () {
		if (!begun) {
			begun = true;
			if (PlayerPrefs.GetInt ("tutorialDone", 0) == 0) {
				show (TutorialStep.CONTROLS);
			}
		}
	}
}
