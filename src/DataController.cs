/*
 * Keeps settings, coins and level unlocks in PlayerPrefs, and raises static events when the
 * control mode, acceleration mode or sensitivity is set, so listeners can react. Getters read
 * PlayerPrefs on every call instead of caching, so a value set anywhere is seen at once. The
 * camera mode raises no event; CameraController reads it each frame instead.
 */
using UnityEngine;

public class DataController : MonoBehaviour {

	public delegate void controlChangedHandler();
	public static event controlChangedHandler controlChanged;

	public delegate void accelerationChangedHandler();
	public static event accelerationChangedHandler accelerationChanged;

	public delegate void sensitivityChangedHandler(float sensitivity);
	public static event sensitivityChangedHandler sensitivityChanged;

	public string[] freeLevels;

	private static DataController _instance;

	public static DataController instance { get { if (_instance == null) { _instance = FindObjectOfType<DataController>(); } return _instance; } }

	public ControlMode controlMode {
		get { return (ControlMode)PlayerPrefs.GetInt ("controlMode", 0); }
		set { PlayerPrefs.SetInt ("controlMode", (int)value); if (controlChanged != null) { controlChanged.Invoke (); } }
	}

	public AccelerationMode accelerationMode {
		get { return (AccelerationMode)PlayerPrefs.GetInt ("accelerationMode", 0); }
		set { PlayerPrefs.SetInt ("accelerationMode", (int)value); if (accelerationChanged != null) { accelerationChanged.Invoke (); } }
	}

	public CameraMode cameraMode {
		// The default 0 is the first member, BACK.
		get { return (CameraMode)PlayerPrefs.GetInt ("cameraMode", 0); }
		set { PlayerPrefs.SetInt ("cameraMode", (int)value); }
	}

	public float sensitivity {
		get { return PlayerPrefs.GetFloat ("sensitivity", 0.5f); }
		set { PlayerPrefs.SetFloat ("sensitivity", value); if (sensitivityChanged != null) { sensitivityChanged.Invoke (value); } }
	}

	public int coins { get { return PlayerPrefs.GetInt ("coins", 0); } }

	/// <summary>
	/// The amount is subtracted from the stored count as it is, so 3 coins minus 5 stores -2.
	/// </summary>
	public void removeCoins (int amount) { PlayerPrefs.SetInt ("coins", coins - amount); }

	public void unlockLevel (string levelID) { PlayerPrefs.SetInt ("unlocked_" + levelID, 1); }

	/// <summary>
	/// A level counts as unlocked if it is listed in freeLevels or was marked 1 by unlockLevel, so
	/// free levels need no saved key.
	/// </summary>
	public bool isLevelUnlocked (string levelID) { return System.Array.IndexOf (freeLevels, levelID) >= 0 || PlayerPrefs.GetInt ("unlocked_" + levelID, 0) == 1; }
}
