/// <summary>
/// Health states of the player: normal, hurt, blinking or dead.
/// </summary>
public enum PlayerHealthState {
    NORMAL,
    HURT,
    BLINK,
    DEAD
}
