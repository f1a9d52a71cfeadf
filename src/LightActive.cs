/*
 * At Awake, turns the assigned light object on only when the selected level is citynight and the
 * scene has no GarageController.
 */
using UnityEngine;

public class LightActive : MonoBehaviour {

	public GameObject light;
	
	void Awake () {
		if (ApplicationController.selectedLevel.Equals ("citynight") && GarageController.instance == null)
		{
			light.SetActive(true);
		}
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
