/*
 * Holds a static menu state; the enum has only LEVELSELECT, its default.
 */
using UnityEngine;

public enum MenuState { LEVELSELECT }

public class MenuController : MonoBehaviour {

	public static MenuState menuState;
}
