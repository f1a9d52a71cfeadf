/*
 * Plays a menu clip on the next AudioSource of a round-robin pool, so each sound reuses the source
 * that played pool-length calls earlier.
 */
using UnityEngine;

public enum AudioType { UI_CLICK, UI_PURCHASE }

public class MenuSoundController : MonoBehaviour {

	public AudioClip[] clips;
	public AudioSource[] pool;

	private int next;
	private static MenuSoundController _instance;

	public static MenuSoundController instance { get { if (_instance == null) { _instance = FindObjectOfType<MenuSoundController>(); } return _instance; } }

	public void playFromPool (AudioType type) {
		AudioSource source = pool [next];
		next = (next + 1) % pool.Length;
		// The clips array must follow AudioType order, with UI_CLICK at 0 and UI_PURCHASE at 1.
		source.clip = clips [(int)type];
		source.Play ();
	}
}
