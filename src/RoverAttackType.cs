/// <summary>
/// Rover attacks: none, a stomp, or shooting while stopped or walking, at a fixed or increasing
/// angle.
/// </summary>
public enum RoverAttackType {
    NOTHING,
    STOMP,
    STOP_AND_SHOOT_FIX_ANGLE,
    STOP_AND_SHOOT_INCREASE_ANGLE,
    WALK_AND_SHOOT_FIX_ANGLE,
    WALK_AND_SHOOT_INCREASE_ANGLE
}
