/// <summary>
/// The three colors a door key can have: green, pink or yellow.
/// </summary>
public enum DoorKeyColor {
    GREEN,
    PINK,
    YELLOW
}
