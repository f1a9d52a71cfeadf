/*
 * One static string, empty until set elsewhere, shared without any instance.
 */
using UnityEngine;

public class ApplicationController : MonoBehaviour {

	public static string selectedLevel = "";
}
