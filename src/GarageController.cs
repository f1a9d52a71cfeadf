/*
 * Activates a container object on request; callers reach the component through a static instance
 * found in the scene on first use.
 */
using UnityEngine;

public class GarageController : MonoBehaviour {

	public GameObject container;

	private static GarageController _instance;

	public static GarageController instance { get { if (_instance == null) { _instance = FindObjectOfType<GarageController>(); } return _instance; } }

	public void display () { container.SetActive (true); }
}
