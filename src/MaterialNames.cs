/// <summary>
/// Material name constants; the single entry names the highlight material.
/// </summary>
public static class MaterialNames {
    public const string HIGHLIGHT = "Highlight";
}
