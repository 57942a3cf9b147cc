/// <summary>
/// Static flag telling the settings screen whether it was opened from the level screen.
/// </summary>
public static class SettingsScreenArguments {
    public static bool cameFromLevelScreen;
}
