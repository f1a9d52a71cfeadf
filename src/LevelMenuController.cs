/*
 * Runs the level selection screen. Start finds each level's lock, download and price widgets by
 * child name and reads its unlock and cache state, then updateLevelPreviews shows the matching set
 * of widgets. A level click runs a coroutine that buys a locked level with coins, downloads a
 * streamed level's bundle if needed, or records the level as selected and moves on to mode
 * selection. Update shows the progress of any running download.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelMenuController : MonoBehaviour {
	public GameObject containerGO;
	
	public Material desaturatedLevelMaterial;
	
	public LevelData[] levels;
	
	private static LevelMenuController _instance;
	
	public static LevelMenuController instance {
		get {
			
			if (_instance == null) {
				_instance = FindObjectOfType<LevelMenuController>();
			}
			
			return _instance;
			
		}
	}
	
	/// <summary>
	/// Returns to the garage screen.
	/// </summary>
	public void buttonBackClicked () {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		hide ();
		GarageController.instance.display ();
	}
	
	/// <summary>
	/// levelFromID returns null for an id that is not in levels.
	/// </summary>
	public void buttonLevelClicked (string levelName) {
		MenuSoundController.instance.playFromPool (AudioType.UI_CLICK);
		LevelData level = levelFromID (levelName);
		StartCoroutine (buttonLevelClickedRoutine(level));
	}
	
	private IEnumerator buttonLevelClickedRoutine (LevelData level) {
		if (level.isReleased) {
			if (level.isUnlocked) {
				// A click on this level is ignored while its download is still running.
				if (level.downloader != null && !level.downloader.isDone) {
					yield break;
				}
				// A streamed level that Unity cannot load yet is fetched as version 1 of its
				// bundle, served from the cache when present; Start checks the same version
				// number.
				if (level.streamed && level.downloader == null && !Application.CanStreamedLevelBeLoaded (level.id)) {
					level.downloader = WWW.LoadFromCacheOrDownload(levelDownloadUrl(level.id), 1);
					yield return level.downloader;
					// On success the level is marked downloaded, and the code falls through to
					// selecting it.
					if (level.downloader.error == null) {
						AssetBundle levelBundle = level.downloader.assetBundle;
						level.isDownloaded = true;
						updateLevelPreviews ();
					} else {
						PopupController.display ("ScriptLocalization.error", "ScriptLocalization.leveldownloaderror" + level.downloader.error);
						PopupController.addButton ("ScriptLocalization.ok", null, PopupButtonColor.GRAY);
						// Clearing the downloader lets the next click retry the download.
						level.downloader = null;
						updateLevelPreviews ();
						yield return null;
						yield break;
					}
				}
			} else {
				// Buying only unlocks the level; another click is needed to select it. Without
				// enough coins, nothing happens.
				if (DataController.instance.coins >= level.price) {
					DataController.instance.removeCoins (level.price);
					DataController.instance.unlockLevel (level.id);
					level.isUnlocked = true;
					updateLevelPreviews ();
					MenuSoundController.instance.playFromPool (AudioType.UI_PURCHASE);
				}
				yield return null;
				yield break;
			}
		}
		// Stores the chosen id in ApplicationController.selectedLevel and replaces this menu with
		// mode selection.
		ApplicationController.selectedLevel = level.id;
		hide ();
		ModeSelectController.instance.display ();
		yield return null;
	}
	
	/// <summary>
	/// Also sets the menu state and turns sign-in on; hide does not turn it off again.
	/// </summary>
	public void display () {
		MenuController.menuState = MenuState.LEVELSELECT;
		
		containerGO.SetActive (true);
		SharedMenusController.instance.signInActive = true;
		SharedMenusController.instance.displayCenterBG ();
	}
	
	public void hide () {
		containerGO.SetActive (false);
		
		SharedMenusController.instance.hideCenterBG ();
	}
	
	/// <summary>
	/// Substitutes the level id for the %1 placeholder. The result is both the download address and
	/// the cache key checked in Start, so the two must stay the same.
	/// </summary>
	public string levelDownloadUrl (string levelID) {
		return "https://bundles.racing-studio.example/bundle/scene/%1.unity3D".Replace ("%1", levelID);
	}
	
	public LevelData levelFromID (string levelID) {
		foreach (LevelData level in levels) {
			if (level.id == levelID) {
				return level;
			}
		}
		return null;
	}
	
	private void Start () {
		foreach (LevelData level in levels) {
			level.isUnlocked = DataController.instance.isLevelUnlocked (level.id);
			// Non-streamed levels count as downloaded; streamed ones count only when version 1 of
			// their bundle is cached.
			level.isDownloaded = !level.streamed || Caching.IsVersionCached (levelDownloadUrl(level.id), 1);
			// These child objects must exist under containerGO with exactly these names.
			level.lockIcon = level.containerGO.transform.FindChild ("lockIcon").gameObject;
			level.downloadIcon = level.containerGO.transform.FindChild ("downloadIcon").gameObject;
			level.downloadProgress = level.containerGO.transform.FindChild ("downloadProgress").GetComponent<Image>();
			level.downloadLabel = level.containerGO.transform.FindChild ("downloadLabel").GetComponent<Text>();
			level.lockInfo = level.containerGO.transform.FindChild ("lockInfo").gameObject;
			level.developmentInfo = level.containerGO.transform.FindChild ("development").gameObject;
			level.priceText = level.lockInfo.transform.FindChild ("price").GetComponent<Text>();
		}
		updateLevelPreviews ();
	}
	
	private void Update () {
		foreach (LevelData level in levels) {
			// The fill counts down as the download proceeds: progress 0.42 shows a fill of 0.58
			// and the label %42, with the percentage truncated to an integer.
			if (level.downloader != null && level.downloader.progress < 1f) {
				level.downloadProgress.fillAmount = 1f - level.downloader.progress;
				level.downloadLabel.text = "%"+(int)(level.downloader.progress*100f);
			}
		}
	}
	
	private void updateLevelPreviews () {
		
		// The title and background come from element 0 of each level's arrays.
		foreach (LevelData level in levels) {
			
			level.titlename.text = level.Name [0];
			level.BG.overrideSprite = level.Background[0];
			
			// The snow level's widgets are left exactly as they are.
			if (level.id.Equals ("snow")) {
				continue;
			}	
			
			// The first matching state wins: unreleased shows the development notice, locked shows
			// the price and lock, not downloaded shows the download widgets, and otherwise all of
			// them are hidden. The first two branches only turn widgets on.
			if (!level.isReleased) {
				level.developmentInfo.SetActive (true);
			} else if (!level.isUnlocked) {
				// N0 formats with thousands separators and no decimals; in English cultures, 25000
				// becomes 25,000.
				level.priceText.text = level.price.ToString ("N0");
				level.lockIcon.SetActive (true);
				level.lockInfo.SetActive (true);
			} else if (!level.isDownloaded) {
				level.lockIcon.SetActive (false);
				level.lockInfo.SetActive (false);
				level.downloadIcon.SetActive (true);
				level.downloadLabel.gameObject.SetActive (true);
				level.downloadLabel.text = "ScriptLocalization.download";
				level.downloadProgress.gameObject.SetActive (true);
			} else {
				level.downloadIcon.SetActive (false);
				level.downloadProgress.gameObject.SetActive (false);
				level.downloadLabel.gameObject.SetActive (false);

				level.lockIcon.SetActive (false);
				level.lockInfo.SetActive (false);
			}
		}
	}
}
