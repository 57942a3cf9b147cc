/*
 * Moves a fired projectile sideways and turns it into a bang effect where it ends.
 * SetInitialVelocity, called right after Instantiate has already run Awake, aims the sprite and
 * sets the speed and start time. Update then removes the beam once no camera renders it, or after
 * its lifetime. A collision hits any BreakableEntity and places the bang at the struck surface.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Rigidbody2D))]
public class LaserBeam : MonoBehaviour
{
    public GameObject laserBang;

    private const int maxContactPoints = 7;

    private SpriteRenderer sprite;
    private Rigidbody2D body;
    private float spawnTime;
    private bool isLookingLeft;

    /// <summary>
    /// Reused contact buffer; a collision with more than seven contacts reports only the first
    /// seven.
    /// </summary>
    private readonly ContactPoint2D[] contactPoints = new ContactPoint2D[maxContactPoints];
    
    public void SetInitialVelocity(Vector2 velocity, bool isLookingLeft)
    {
        this.isLookingLeft = isLookingLeft;
        
        // A negative scale mirrors the sprite and flips the added speed: a player moving at x=2
        // who fires left gives 2 minus BeamSpeed.
        float scale = isLookingLeft ? -1 : 1;
        
        sprite.transform.localScale = new Vector2(scale, 1);
        body.velocity = new Vector2(velocity.x + scale * Objects.Laser.BeamSpeed, 0);
        spawnTime = Time.time;
    }

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        body = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Beams that no camera renders vanish without a bang.
        if (!sprite.isVisible)
        {
            Destroy(gameObject);
            return;
        }

        if (Time.time - spawnTime > Objects.Laser.BeamTimeToLive)
        {
            DestroyBeamAndShowBang(transform.position.x, transform.position.y);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider)
        {
            BreakableEntity breakableEntity = collision.gameObject.GetComponent<BreakableEntity>();
            int contactCount = collision.GetContacts(contactPoints);
            
            if (breakableEntity)
            {
                breakableEntity.Hit(HitSource.PLAYER_LASER);
            }

            if (contactCount == 0)
            {
                DestroyBeamAndShowBang(transform.position.x, transform.position.y);
            }
            else
            {
                // The facing picks the contact on the side the beam came from: when it moves
                // right, the smallest x is the face it struck first.
                ContactPoint2D bestPoint = isLookingLeft ? 
                    GetPointWithMaxX(contactPoints, contactCount) :
                    GetPointWithMinX(contactPoints, contactCount);
                
                float bangX = bestPoint.point.x;
                float bangY = bestPoint.point.y;
                
                DestroyBeamAndShowBang(bangX, bangY);
            }
        }
    }

    /// <summary>
    /// Callers must pass a length of at least one; index 0 seeds the search, and ties keep the
    /// earlier point.
    /// </summary>
    private ContactPoint2D GetPointWithMinX(ContactPoint2D[] points, int length)
    {
        ContactPoint2D minX = points[0];
        float min = minX.point.x;
        
        for (int i = 0; i < length; i++)
        {
            if (points[i].point.x < min)
            {
                min = points[i].point.x;
                minX = points[i];
            }
        }

        return minX;
    }
    
    private ContactPoint2D GetPointWithMaxX(ContactPoint2D[] points, int length)
    {
        ContactPoint2D maxX = points[0];
        float max = maxX.point.x;
        
        for (int i = 0; i < length; i++)
        {
            if (points[i].point.x > max)
            {
                max = points[i].point.x;
                maxX = points[i];
            }
        }

        return maxX;
    }

    private void DestroyBeamAndShowBang(float bangX, float bangY)
    {
        // The bang spawns at the given point with the beam's rotation; Destroy takes effect at the
        // end of the frame.
        Instantiate(laserBang, new Vector2(bangX, bangY), transform.rotation);
        Destroy(gameObject);
    }
}
