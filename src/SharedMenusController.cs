/*
 * Shows or hides a shared background object on request; signInActive is only stored here, and the
 * instance is found once and cached.
 */
using UnityEngine;

public class SharedMenusController : MonoBehaviour {

	public bool signInActive;
	public GameObject centerBG;

	private static SharedMenusController _instance;

	public static SharedMenusController instance { get { if (_instance == null) { _instance = FindObjectOfType<SharedMenusController>(); } return _instance; } }

	public void displayCenterBG () { centerBG.SetActive (true); }

	public void hideCenterBG () { centerBG.SetActive (false); }
}
