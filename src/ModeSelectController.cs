/*
 * Activates a container object on request; callers reach the component through a static instance
 * found in the scene on first use and cached.
 */
using UnityEngine;

public class ModeSelectController : MonoBehaviour {

	public GameObject container;

	private static ModeSelectController _instance;

	public static ModeSelectController instance { get { if (_instance == null) { _instance = FindObjectOfType<ModeSelectController>(); } return _instance; } }

	public void display () { container.SetActive (true); }
}
