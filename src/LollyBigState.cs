/// <summary>
/// States of the big Lolly, from idle and walking to attack, hang and transformation.
/// </summary>
public enum LollyBigState {
    IDLE,
    WALKING,
    ATTACK,
    HANG,
    TRANSFORMATION
}
