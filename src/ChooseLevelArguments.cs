/// <summary>
/// Holds the World picked on the world grid; it is set just before the level chooser opens.
/// </summary>
public static class ChooseLevelArguments {
    public static World selectedWorld;
}
