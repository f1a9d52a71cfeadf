/*
 * Checks the level menu that Program.Menu builds: showing and leaving it, each level card's state,
 * buying, downloading, the download-error popup, the loading screen and array joining. Menu saves
 * the coins pref before the scene is built and then runs one frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

public class MenuTests {
	static LevelMenuController menu => LevelMenuController.instance;

	static void Menu (int coins = 0) {
		Load (Program.Menu, "coins", coins);
		Frames (1);
	}

	/// <summary>
	/// Lists, in this fixed order, the card's markers that are themselves active, e.g. "lockIcon
	/// lockInfo" for a locked level.
	/// </summary>
	static string State (string id) => string.Join (" ", new[] { "lockIcon", "lockInfo", "development", "downloadIcon" }.Where (n => menu.levelFromID (id).containerGO.transform.FindChild (n).gameObject.activeSelf));

	[Fact]
	public void LevelMenuDisplaysHidesAndGoesBackToTheGarage () {
		Menu ();
		GarageController.instance.container.SetActive (false);
		menu.display ();
		Assert.True (menu.containerGO.activeSelf && Shown ("centerBG") && SharedMenusController.instance.signInActive);
		menu.buttonBackClicked ();
		Assert.Equal ((false, false, true, "click"), (menu.containerGO.activeSelf, Shown ("centerBG"), GarageController.instance.container.activeSelf, Sound (0)));
	}

	[Fact]
	public void PreviewsShowEachLevelsState () {
		Menu ();
		// In Program's order: city none, desert locked, citynight awaiting download, forest in
		// development, snow none.
		Assert.Equal (new[] { "", "lockIcon lockInfo", "downloadIcon", "development", "" }, menu.levels.Select (l => State (l.id)));
		Assert.Equal (("2,000", "ScriptLocalization.download"), (menu.levels[1].priceText.text, menu.levels[2].downloadLabel.text));
		Assert.All (menu.levels, l => Assert.True (l.titlename.text == l.Name[0] && l.BG.overrideSprite == l.Background[0]));
	}

	[Fact]
	public void LockedLevelIsBoughtWithEnoughCoinsThenSelected () {
		Menu (1999);
		menu.buttonLevelClicked ("desert");
		Assert.Equal (("lockIcon lockInfo", 1999), (State ("desert"), DataController.instance.coins));
		// Raising the saved coins alone lets the next click buy, and 2500 - 2000 leaves 500.
		// Buying does not select the level; the third click selects it.
		PlayerPrefs.SetInt ("coins", 2500);
		menu.buttonLevelClicked ("desert");
		Assert.Equal (("", 500, true, "purchase", ""), (State ("desert"), DataController.instance.coins, DataController.instance.isLevelUnlocked ("desert"), Sound (0), ApplicationController.selectedLevel));
		menu.buttonLevelClicked ("desert");
		Assert.Equal (("desert", true), (ApplicationController.selectedLevel, ModeSelectController.instance.container.activeSelf));
	}

	[Fact]
	public void StreamedLevelDownloadsWithProgressThenIsSelected () {
		var dir = Directory.CreateTempSubdirectory ().FullName;
		Directory.CreateDirectory (Path.Combine (dir, "bundle/scene"));
		// Read in chunks of 1000 / 4 + 1 = 251 bytes, the file is complete on the fourth read:
		// 251, 502, 753, 1000.
		File.WriteAllBytes (Path.Combine (dir, "bundle/scene/citynight.unity3D"), new byte[1000]);
		Environment.SetEnvironmentVariable ("BUNDLE_DIR", dir);
		Menu ();
		menu.buttonLevelClicked ("citynight");
		Frames (2);
		menu.buttonLevelClicked ("citynight");
		// A click during the download leaves the level unselected.
		Assert.Equal (("%25", ""), (menu.levels[2].downloadLabel.text, ApplicationController.selectedLevel));
		Frames (2);
		// Cleared before the asserts so a failure cannot leave it set for the error test, which
		// needs it unset.
		Environment.SetEnvironmentVariable ("BUNDLE_DIR", null);
		Assert.Equal (("citynight", "", true), (ApplicationController.selectedLevel, State ("citynight"), Caching.IsVersionCached (menu.levelDownloadUrl ("citynight"), 1)));
	}

	[Fact]
	public void DownloadErrorShowsAPopupWhoseOkClosesIt () {
		Menu ();
		menu.buttonLevelClicked ("citynight");
		Frames (1);
		var popup = PopupController.instance;
		// The error text is appended directly after the localization key.
		Assert.Equal ((true, "ScriptLocalization.leveldownloaderrorBUNDLE_DIR is not set"), (popup.container.activeSelf, popup.messageText.text));
		var ok = popup.buttonsTransform.GetComponentsInChildren<Button> ().Single ();
		Assert.Equal ("ScriptLocalization.ok", ok.GetComponentsInChildren<Text> () [0].text);
		ok.onClick.Invoke ();
		Assert.Equal ((false, null, ""), (popup.container.activeSelf, menu.levels[2].downloader, ApplicationController.selectedLevel));
	}

	[Fact]
	public void LoadingScreenShowsAndHides () {
		Menu ();
		LoadingController.display ();
		Assert.True (LoadingController.instance.container.activeSelf);
		LoadingController.hide ();
		Assert.False (LoadingController.instance.container.activeSelf);
	}

	[Fact]
	public void CombinedArrayHoldsTheArrayThenTheList () =>
		Assert.Equal (new[] { 1, 2, 3 }, MUtil_ArrayUtils<int>.combineArrays (new[] { 1, 2 }, new List<int> { 3 }));
}
