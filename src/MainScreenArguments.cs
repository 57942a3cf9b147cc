/*
 * Static flags that persist between scenes; the initial animation flag starts true and the shadow
 * flag starts false.
 */
using UnityEngine;

public static class MainScreenArguments {
	public static bool showInitialShadow;
	public static bool showInitialAnimation = true;
}
