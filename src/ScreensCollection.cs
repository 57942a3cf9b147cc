using UnityEngine;

/// <summary>
/// Declares the six scene entries and returns them as one array in a fixed order.
/// </summary>
public class ScreensCollection {
	public static readonly ScreenItem MainScreen = new ScreenItem("Main");
	public static readonly ScreenItem SettingsScreen = new ScreenItem("Settings");
	public static readonly ScreenItem CreditsScreen = new ScreenItem("Credits");
	public static readonly ScreenItem StatsScreen = new ScreenItem("Stats");
	public static readonly ScreenItem ChooseWorldScreen = new ScreenItem("ChooseWorld");
	public static readonly ScreenItem ChooseLevelScreen = new ScreenItem("ChooseLevel");

	/// <summary>
	/// Declared after the six fields because static initializers run in textual order; placed
	/// earlier, the array would hold nulls.
	/// </summary>
	private static readonly ScreenItem[] Screens = 
		new ScreenItem[]{ MainScreen, SettingsScreen, CreditsScreen, StatsScreen, ChooseWorldScreen, ChooseLevelScreen };

	public ScreenItem[] GetAllScreens() {
		// Returns the shared array itself, so a caller's changes to its slots affect every later
		// call.
		return Screens;
	}
}
