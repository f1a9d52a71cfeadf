/*
 * Gives other scripts a cached reference to the scene's CarController, found on first use.
 */
using UnityEngine;

public class CarController : MonoBehaviour {

	private static CarController _instance;

	public static CarController instance { get { if (_instance == null) { _instance = FindObjectOfType<CarController>(); } return _instance; } }
}
