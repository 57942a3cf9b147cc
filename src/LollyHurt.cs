/*
 * Runs the base Hurt hit and then, on every trigger entry, shakes the shared earthquake with
 * amplitude 0.4.
 */
using UnityEngine;

public class LollyHurt : Hurt
{
    private readonly float attackEarthquakeAmplitude = 0.4f;

    public new void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);

        GameManager.GetEarthquake().Shake(attackEarthquakeAmplitude);
    }
}
