/*
 * Builds an endless road from pooled LevelTile objects laid end to end along z. Start collects the
 * child tiles, clones each one to fill a pool, and parks them all far behind the start. Update
 * keeps taking tiles from usableTiles and placing them until the newest tile starts at least 250
 * units ahead of the car, and it returns tiles that fall behind the camera to the pool.
 * getNextTile chooses the next tile from the last tile's type, its repeat range and its allowed
 * follower types, cloning another tile when the pool has none of the wanted type.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {

	public Texture2D lightmapTexture;
	public Texture2D skyboxTexture;
	public Color fogColor;
	public LightProbes lightprobes;
	public HSVSettings hsvSettings;
	
	public Transform lightZoneTransform;
	public Transform darkZoneTransform;
	
	/// <summary>
	/// activeTiles holds tiles placed on the road in increasing z order, and usableTiles is the
	/// idle pool. prepareNewTile moves a tile from the pool to the end of activeTiles, and Update
	/// moves tiles back from the front.
	/// </summary>
	public List<LevelTile> activeTiles;
	public List<LevelTile> usableTiles;
	
	/// <summary>
	/// Holds the z position where the most recently placed tile starts; the next tile goes at this
	/// value plus that tile's length.
	/// </summary>
	private float currentZEnd = -20f;
	private Transform _carTransform;
	private static LevelController _instance;
	/// <summary>
	/// Tracks how many tiles of the current type have been placed in a row, against the run length
	/// drawn for that type.
	/// </summary>
	private int currentRepeatCount = 0;
	private int totalRepeatCount = 0;
	
	public static LevelController instance {
		get {
			
			if (_instance == null) {
				_instance = FindObjectOfType<LevelController>();
			}
			
			return _instance;
			
		}
	}
	
	/// <summary>
	/// Returns the colour unchanged.
	/// </summary>
	public Color adjustedColor (Color originalColor) {
		return originalColor;
	}
	
	private LevelTile getLastTile () {
		return activeTiles [activeTiles.Count-1];
	}
	
	/// <summary>
	/// After a reset, the first tile is usableTiles[0]. While the current run is shorter than its
	/// drawn length, the same type is reused; otherwise a follower type is picked (falling back to
	/// the last tile's own type) and a new run length is drawn. Random.Range on ints excludes the
	/// maximum, so minRepeat 2 and maxRepeat 5 give 2 to 4. A drawn length of 3 gives a run of 3
	/// tiles because prepareNewTile counts the picked tile as 1; a length of 0 or 1 gives a single
	/// tile.
	/// </summary>
	private LevelTile getNextTile () {
		if (activeTiles.Count == 0) {
			return usableTiles[0];
		}
		LevelTile lastTile = getLastTile ();
		if (currentRepeatCount < totalRepeatCount) {
			return getUsableTileWithType (lastTile.tileType);
		}
		LevelTile nextTile = getNextTileWithTypes (lastTile.nextTileTypes);
		if (nextTile == null) {
			nextTile = getUsableTileWithType (lastTile.tileType);
		}
		totalRepeatCount = Random.Range (nextTile.minRepeat, nextTile.maxRepeat);
		currentRepeatCount = 0;
		return nextTile;
	}
	
	/// <summary>
	/// A Fisher–Yates pass shuffles the array in place, which reorders the last tile's own
	/// nextTileTypes; the method then returns the first pooled tile matching any type in shuffled
	/// order.
	/// </summary>
	private LevelTile getNextTileWithTypes (int[] tileTypes) {
		for (int i = 0; i < tileTypes.Length; i++) {
			int temp = tileTypes [i];
			int randomIndex = Random.Range (i, tileTypes.Length);
			tileTypes [i] = tileTypes [randomIndex];
			tileTypes [randomIndex] = temp;
		}
		
		foreach (int tileType in tileTypes) {
			foreach (LevelTile usableTile in usableTiles) {
				if (usableTile.tileType == tileType) {
					return usableTile;
				}
			}
		}
		
		// If no pooled tile matches, an active tile of a listed type is cloned, given its source's
		// name and parented here. The clone joins the pool, and prepareNewTile then takes it back
		// out. This search follows active tile order rather than shuffled order, and it returns
		// null when no tile anywhere has a listed type.
		foreach (LevelTile activeTile in activeTiles) {
			foreach (int tileType in tileTypes) {
				if (activeTile.tileType == tileType) {
					// Duplicate the object
					GameObject newTile = Instantiate (activeTile.gameObject);
					newTile.name = activeTile.name;
					newTile.transform.SetParent (transform, false);
					usableTiles.Add (newTile.GetComponent<LevelTile> ());
					return newTile.GetComponent<LevelTile> ();
				}
			}			
		}
		
		return null;
	}
	
	/// <summary>
	/// Searches the pool first; otherwise it clones an active tile of that type, which grows the
	/// pool for later use. Returns null when the type exists nowhere.
	/// </summary>
	private LevelTile getUsableTileWithType (int tileType) {
		foreach (LevelTile usableTile in usableTiles) {
			if (usableTile.tileType == tileType) {
				return usableTile;
			}
		}
		
		foreach (LevelTile activeTile in activeTiles) {
			if (activeTile.tileType == tileType) {
				GameObject newTile = Instantiate (activeTile.gameObject);
				newTile.name = activeTile.name;
				newTile.transform.SetParent (transform, false);
				usableTiles.Add (newTile.GetComponent<LevelTile> ());
				return newTile.GetComponent<LevelTile> ();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The picked tile counts as one tile of its run. Its z is the previous tile's start plus that
	/// tile's length, and the first tile after a reset starts at -20; for example, tiles of length
	/// 40 land at -20, 20 and 60.
	/// </summary>
	private void prepareNewTile () {
		
		LevelTile newTile = getNextTile ();
		currentRepeatCount += 1;
		
		usableTiles.Remove(newTile);
		
		float newZEnd;
		if (activeTiles.Count > 0) {
			newZEnd = activeTiles[activeTiles.Count-1].tileLength + currentZEnd;
		} else {
			newZEnd = -20f;
		}
		currentZEnd = newZEnd;
		activeTiles.Add(newTile);
		
		newTile.transform.position = new Vector3(0f, -0.01f, newZEnd);
	}
	
	/// <summary>
	/// Returns every active tile to the pool and moves all pooled tiles to z -2000 so none are
	/// visible. Because activeTiles is now empty, the next prepareNewTile starts again at -20.
	/// </summary>
	public void resetLevel () {
		foreach (LevelTile activeTile in activeTiles) {
			usableTiles.Add (activeTile);
		}
		activeTiles.Clear ();
		
		foreach (LevelTile usableTile in usableTiles) {
			usableTile.transform.position = new Vector3(0f, -0.01f, -2000f);
		}
		currentZEnd = 0f;
	}
	
	private void Start () {
		
		RenderSettings.fogColor = fogColor;
		
		if (lightmapTexture != null) {
			
			// Sets up a single lightmap that uses the level's texture as its far map, in
			// non-directional mode, with the assigned light probes.
			gameObject.AddComponent<LightProbeGroup>();
			
			LightmapData[] ldat= new LightmapData[1];
			ldat[0] = new LightmapData();
			ldat[0].lightmapFar = lightmapTexture;
			
			LightmapSettings.lightProbes = lightprobes;
			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
			LightmapSettings.lightmaps = ldat;

		}
		
		// Requires CarController to exist when this Start runs.
		_carTransform = CarController.instance.transform;
		
		List<LevelTile> newUsableTiles = new List<LevelTile>();
		
		foreach (LevelTile usableTile in GetComponentsInChildren<LevelTile>()) {
			usableTiles.Add (usableTile);
		}
		
		// Each child tile is cloned max(maxRepeat, 2) times, so a tile with maxRepeat 4 ends up
		// with five copies including itself. Clones go into a separate list because adding to
		// usableTiles while enumerating it would throw.
		foreach (LevelTile usableTile in usableTiles) {
			for (int i = 0; i < Mathf.Max (usableTile.maxRepeat, 2); i++) {
				GameObject newGO = Instantiate (usableTile.gameObject);
				newGO.name = usableTile.name;
				newGO.transform.SetParent (transform, false);
				newUsableTiles.Add (newGO.GetComponent<LevelTile> ());
				Debug.Log ("obj2NGUI_pos="+newGO.transform.localPosition);
			}
		}
		
		foreach (LevelTile newUsableTile in newUsableTiles) {
			usableTiles.Add(newUsableTile);
		}
		
		resetLevel ();
	}
	
	private void Update () {
		// Tiles are streamed only while the game is starting or in progress.
		if (GameController.gameStatus == GameStatus.INGAME || GameController.gameStatus == GameStatus.STARTING) {
			if (CarController.instance != null) {
				while (currentZEnd < _carTransform.position.z+250) {
					prepareNewTile ();
				}
				// Recycles tiles whose far end is behind the camera's near limit, always keeping
				// at least one active so getLastTile has a tile. Recycled tiles stay where they
				// are until they are reused.
				while (activeTiles.Count > 1 && activeTiles[0].transform.position.z+activeTiles[0].tileLength < CameraController.instance.cameraNearLimit) {
					usableTiles.Add(activeTiles[0]);
					activeTiles.RemoveAt(0);
				}
			}
		}
	}
}
