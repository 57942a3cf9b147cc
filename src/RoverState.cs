/// <summary>
/// Movement and action states of the rover, from idle through turning to stomp.
/// </summary>
public enum RoverState {
    IDLE,
    WALKING,
    TURN,
    SHOOT,
    STOMP
}
