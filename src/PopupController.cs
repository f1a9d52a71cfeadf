/*
 * Shows a message with buttons cloned from a template, using an instance found on first use and
 * then cached. display sets both texts, destroys the previous buttons and shows the container.
 * addButton clones the template under the buttons holder, then labels and colours it. Its click
 * hides the container before running the optional action, so call display before adding buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public enum PopupButtonColor { GRAY }

public class PopupController : MonoBehaviour {

	public GameObject container;
	public Text titleText;
	public Text messageText;
	public Transform buttonsTransform;
	public GameObject buttonTemplate;
	public Color[] buttonColors;

	private static PopupController _instance;

	public static PopupController instance { get { if (_instance == null) { _instance = FindObjectOfType<PopupController>(); } return _instance; } }

	public static void display (string title, string message) {
		instance.titleText.text = title;
		instance.messageText.text = message;
		foreach (Transform button in instance.buttonsTransform) {
			Destroy (button.gameObject);
		}
		instance.container.SetActive (true);
	}

	public static void addButton (string label, UnityAction action, PopupButtonColor color) {
		GameObject button = Instantiate (instance.buttonTemplate);
		button.transform.SetParent (instance.buttonsTransform, false);
		button.SetActive (true);
		button.GetComponentsInChildren<Text> () [0].text = label;
		// The enum value indexes buttonColors, so GRAY, which is 0, needs at least one colour.
		button.GetComponent<Image> ().color = instance.buttonColors [(int)color];
		button.GetComponent<Button> ().onClick.AddListener (() => {
			instance.container.SetActive (false);
			if (action != null) { action.Invoke (); }
		});
	}
}
