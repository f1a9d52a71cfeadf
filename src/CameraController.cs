/*
 * Each frame, places the camera at the car's position plus the offset chosen by the saved camera
 * mode, so offsets needs one entry per CameraMode value, in enum order.
 */
using UnityEngine;

public enum CameraMode { BACK, HOOD, TOP }

public class CameraController : MonoBehaviour {

	public Vector3[] offsets;

	private static CameraController _instance;

	public static CameraController instance { get { if (_instance == null) { _instance = FindObjectOfType<CameraController>(); } return _instance; } }

	public float cameraNearLimit { get { return transform.position.z; } }

	private void Update () { transform.position = CarController.instance.transform.position + offsets [(int)DataController.instance.cameraMode]; }
}
