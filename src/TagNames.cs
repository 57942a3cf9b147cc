/// <summary>
/// Unity tag names as string constants; tags are compared by exact text, so each value, spaces
/// included, must equal a tag defined in the editor, or tag comparisons will not match.
/// </summary>
public static class TagNames {
    public const string PLAYER_LASER = "Player Laser";
    public const string MOB_LASER = "Mob Laser";
    public const string MOB = "Mob";
    public const string LEVEL = "Level";
    public const string LEVEL_FINISH = "Level Finish";
    public const string PLAYER = "Player";
    public const string DOOR = "Door";
    public const string SINGLE_HURT = "Single Hurt";
    public const string DEAD_HURT = "Dead Hurt";
    public const string BOX = "Box";
    public const string TNT_BOX = "TNT Box";
}
