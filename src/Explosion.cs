using UnityEngine;

/// <summary>
/// Controls explosions and hits anything that's destructible in the range of their
/// impact.
/// </summary>
public class Explosion : MonoBehaviour {
    public bool affectPlayer;
    public bool affectBoxes;
    public bool doubleSize;
    public float earthquakeValue = -1;
    private readonly float defaultEarthquakeValue = 0.75f;
    private readonly float explosionForce = 300;
    private float spawnTime;
    
    /// <summary>Starts the explosion and triggers the earthquake.</summary>
    private void Start() {
        // A negative earthquake value means the default of 0.75 is used.
        GameManager.GetEarthquake()
            .Shake(earthquakeValue < 0 ? defaultEarthquakeValue : earthquakeValue);
        spawnTime = Time.time;
        if (doubleSize) {
            var circleCollider = GetComponent<CircleCollider2D>();
            circleCollider.radius = 3.5f;
        }
    }

    /// <summary>Destroys the explosion after enough time has passed.</summary>
    private void Update() {
        if (Time.time - spawnTime > Objects.Explosion.TimeToLive) {
            Destroy(gameObject);
        }        
    }

    /// <summary>Hits the collider with damage if it has a destructible script.</summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        // Only colliders entered within HitTime of spawning take damage, so a lingering explosion
        // does not hit objects that wander in later.
        if (Time.time - spawnTime < Objects.Explosion.HitTime && collision.gameObject) {
            if (affectBoxes && collision.gameObject.tag == "Box") {
                var box = collision.gameObject.GetComponent<Box>();
                if (box) {
                    var thrust = doubleSize ? explosionForce * 2 : explosionForce;
                    box.Break(transform.position, thrust);
                }
            }
            var breakableObject = collision.gameObject.GetComponent<BreakableEntity>();
            // The player is found through the parent of its collider object.
            var playerTransform = collision.gameObject.transform.parent;
            var player = playerTransform ? playerTransform.gameObject
                .GetComponent<Player>() : null;
            if (breakableObject) {
                breakableObject.Hit(HitSource.EXPLOSION);
            }
            if (affectPlayer && player) {
                player.Hit(HitSource.EXPLOSION);
            }
        }
    }
}
