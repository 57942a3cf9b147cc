/*
 * Keeps one static scroll position, starting at 0, that persists for as long as the process runs.
 */
using UnityEngine;

public static class ChooseWorldArguments {
	public static float scrollPosition = 0;
}
