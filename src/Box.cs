/*
 * Breaks a physics box into its child parts when it lands on something tagged Player or Mob while
 * it was still moving vertically a moment earlier. On a break it also hits any Player on that
 * object, counts the break and plays a rate-limited sound, then destroys itself 6.5 seconds later.
 * A coroutine started in Start writes the vertical velocity every 0.1 seconds into a two-slot
 * buffer, and the collision handler reads that buffer. Break hides the intact box and passes the
 * impulse to the parts object.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Box : MonoBehaviour
{
    private const float woodBreakSoundInterval = 0.5f;
    /// <summary>
    /// Static, so the 0.5-second gap is shared by every Box instance. Starting at -MaxValue makes
    /// the first check pass, so the first break plays its sound.
    /// </summary>
    private static float lastWoodBreakSoundTime = -float.MaxValue;

    private readonly string boxPartsName = "Box Parts";
    private readonly float timeToLive = 6.5f;

    private readonly float velocityGetInterval = 0.10f;
    private readonly float velocityThreshold = 0.02f;

    private SpriteRenderer spriteRenderer;
    private BoxCollider2D boxCollider;
    private Rigidbody2D boxRigidbody;

    private BoxParts parts;
    private bool broken;
    private float breakTime;

    /// <summary>
    /// The two slots take turns, so they always hold the two latest samples. A landing therefore
    /// counts as a fall if either sample from roughly the last 0.2 seconds passed the threshold.
    /// </summary>
    private float[] lastVelocityY = new float[2];

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        boxRigidbody = GetComponent<Rigidbody2D>();

        // A child named "Box Parts" must exist here. It is switched on and reset to unit scale
        // before any break can happen.
        parts = transform.Find(boxPartsName).GetComponent<BoxParts>();
        parts.gameObject.SetActive(true);
        parts.gameObject.transform.localScale = new Vector2(1, 1);

        StartCoroutine(CheckLastFallVelocity());
    }

    IEnumerator CheckLastFallVelocity()
    {
        var odd = false;
        while (gameObject)
        {
            // odd starts false, so the first sample goes into slot 1, the next into slot 0, and so
            // on.
            lastVelocityY[odd ? 0 : 1] = boxRigidbody.velocity.y;
            odd = !odd;

            yield return new WaitForSeconds(velocityGetInterval);
        }
    }

    void Update()
    {
        if (broken && Time.time - breakTime > timeToLive)
        {
            Destroy(gameObject);
        }
    }

    public void Break(Vector2 origin, float force)
    {
        if (!broken)
        {
            // The flag is set first so later calls do nothing. The sprite and collider are turned
            // off so the whole box vanishes and stops colliding while its parts fly.
            broken = true;
            spriteRenderer.enabled = false;
            boxCollider.enabled = false;
            parts.AddForce(origin, force);
            breakTime = Time.time;

            Statistics.AddExplodedBox();

            PlayWoodBreakSound();
        }
    }

    private void PlayWoodBreakSound()
    {
        if (Time.time - lastWoodBreakSoundTime > woodBreakSoundInterval)
        {
            lastWoodBreakSoundTime = Time.time;

            // Gives a pitch between 0.8 and 1.2, so repeated breaks sound slightly different.
            float pitch = 0.8f + Random.value * 0.4f;
            SoundManager.PlayOnceWithPitch(Audio.WOOD_BOX_BREAK, pitch);
        }
    }

    void HandleCollision(Collision2D collision)
    {
        string tag = collision.gameObject.tag;

        bool wasFallingFewMomentsAgo = WasBoxFallingFewMomentsAgo();
        var constraints = boxRigidbody.constraints;
        var contacts = collision.contacts;

        // Frozen boxes never break. The test compares exact values, so a constraint set that adds
        // rotation freezing to one of these values does not match.
        if (broken || constraints == RigidbodyConstraints2D.FreezeAll || constraints == RigidbodyConstraints2D.FreezePosition || constraints == RigidbodyConstraints2D.FreezePositionY)
        {
            return;
        }

        if (wasFallingFewMomentsAgo && contacts != null && contacts.Length > 0)
        {
            if (tag == "Player" || tag == "Mob")
            {
                var collisionPoint = contacts[0].point;
                var player = collision.gameObject.GetComponent<Player>();

                // The first contact point is the origin of the burst, with a force of 10.
                Break(collisionPoint, 10f);

                if (player)
                {
                    player.Hit(HitSource.FALLING_BOX);
                }
            }
        }
    }

    bool WasBoxFallingFewMomentsAgo()
    {
        // Absolute values are used, so upward motion above 0.02 also counts.
        return Mathf.Abs(lastVelocityY[0]) > velocityThreshold || Mathf.Abs(lastVelocityY[1]) > velocityThreshold;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        HandleCollision(collision);
    }
}
