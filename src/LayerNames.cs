/// <summary>
/// Unity layer names as string constants; layers are matched by exact text, so each value, spaces
/// included, must equal the configured layer name.
/// </summary>
public static class LayerNames {
    public const string DEFAULT = "Default";
    public const string COLLIDERS = "Colliders";
    public const string EXPLODABLE = "Explodable";
    public const string PLAYER = "Player";
    public const string MOB = "Mob";
    public const string MAGNETIC_FIELD = "Magnetic Field";
    public const string ROPE = "Rope";
}
