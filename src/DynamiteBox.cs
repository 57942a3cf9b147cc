/*
 * A box that explodes through its BreakableEntity when it lands on something tagged Player or Mob
 * while still moving vertically a moment before, and that hits any Player it lands on. A coroutine
 * started in Start writes the vertical velocity every 0.1 seconds into a two-slot buffer that the
 * collision handler reads.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BreakableEntity))]
public class DynamiteBox : MonoBehaviour
{
    private readonly float velocityGetInterval = 0.10f;
    private readonly float velocityThreshold = 0.02f;

    private Rigidbody2D boxRigidbody;
    private BreakableEntity entity;

    private bool broken;
    private float[] lastVelocityY = new float[2];

    void Start()
    {
        boxRigidbody = GetComponent<Rigidbody2D>();
        entity = GetComponent<BreakableEntity>();

        StartCoroutine(CheckLastFallVelocity());
    }

    IEnumerator CheckLastFallVelocity()
    {
        var odd = false;
        while (gameObject)
        {
            // The slots take turns, starting with slot 1, so they hold the two latest samples.
            lastVelocityY[odd ? 0 : 1] = boxRigidbody.velocity.y;
            odd = !odd;

            yield return new WaitForSeconds(velocityGetInterval);
        }
    }

    void HandleCollision(Collision2D collision)
    {
        string tag = collision.gameObject.tag;

        bool wasFallingFewMomentsAgo = WasBoxFallingFewMomentsAgo();
        var constraints = boxRigidbody.constraints;
        var contacts = collision.contacts;

        // Frozen boxes never explode. Only these exact constraint values match.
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

                // The explosion itself is left to BreakableEntity.
                entity.Explode();

                if (player)
                {
                    player.Hit(HitSource.FALLING_BOX);
                }
            }
        }
    }

    bool WasBoxFallingFewMomentsAgo()
    {
        // Either sample counts. Absolute values mean upward motion counts too.
        return Mathf.Abs(lastVelocityY[0]) > velocityThreshold || Mathf.Abs(lastVelocityY[1]) > velocityThreshold;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        HandleCollision(collision);
    }
}
