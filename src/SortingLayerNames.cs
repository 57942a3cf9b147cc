/// <summary>
/// Sorting layer names as string constants, matched by exact text against the configured sorting
/// layers.
/// </summary>
public static class SortingLayerNames {
    public const string PARALLAX = "Parallax";
    public const string DEFAULT = "Default";
    public const string FOREGROUND = "Foreground";
}
