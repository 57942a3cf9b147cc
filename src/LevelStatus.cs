/// <summary>
/// Whether a level can be entered or is still locked.
/// </summary>
public enum LevelStatus {
    AVAILABLE,
    LOCKED
}
