/*
 * Animates one puff of smoke from spawn to destruction. Each frame it rises, drifts sideways with
 * a decaying push, fades its alpha from 1 to 0 and grows its scale from 0.2 to 2. All of this runs
 * over a random lifetime of 1 to 2 seconds, after which it destroys itself.
 */
using UnityEngine;

public class LollySmokeCloud : MonoBehaviour
{
    /// <summary>
    /// Set by the spawner. True mirrors the sideways drift to the left.
    /// </summary>
    public bool leftSided;

    private readonly float maxScale = 2;
    private readonly float minScale = 0.2f;

    private float flySpeed;
    private float timeToLive;
    private float startVelocityX;
    private float spawnTime;
    private float velocity;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spawnTime = Time.time;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.flipX = Random.value > 0.5f;
        transform.localScale = new Vector2(0, 0);
        timeToLive = 1f + Random.value*1f;
        flySpeed = 1f + Random.value*0.2f - 0.1f;
        startVelocityX = 0.025f + Random.value*0.015f;
        velocity = startVelocityX;
    }

    void Update()
    {
        var pos = transform.position;
        // The sideways step is per frame, not scaled by deltaTime. It starts at 0.025 to 0.04 and
        // drops by 1/8 per second, so it reaches zero within 0.32 s.
        var x = pos.x + velocity * (leftSided ? -1 : 1);
        var y = pos.y + Time.deltaTime*flySpeed;
        transform.position = new Vector2(x, y);

        velocity -= (Time.deltaTime / 8f);

        if (velocity < 0) {
            velocity = 0;
        }

        var alpha = 1 - (Time.time - spawnTime) / timeToLive;

        if (alpha < 0)
        {
            alpha = 0;
        }

        var color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;

        // Grows linearly. Halfway through its life the scale is 1.8 * 0.5 + 0.2 = 1.1.
        var scale = (maxScale - minScale) * (Time.time - spawnTime) / timeToLive + minScale;
        transform.localScale = new Vector2(scale, scale);

        if (Time.time - spawnTime > timeToLive)
        {
            Destroy(this.gameObject);
        }
    }
}
