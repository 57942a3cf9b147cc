/// <summary>
/// Sources that can deal a hit, numbered from one, so the default value zero is not a member.
/// </summary>
public enum HitSource {
    PLAYER_LASER  = 1,
    HURT          = 2,
    EXPLOSION     = 3,
    SPIKES        = 4,
    TURRET        = 5,
    FALLING_BOX   = 6
}
