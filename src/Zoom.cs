/// <summary>
/// Two zoom levels, minimum and maximum.
/// </summary>
public enum Zoom {
    MIN,
    MAX
}
