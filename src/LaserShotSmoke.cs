/*
 * Animates a smoke puff whose lifetime, rise speed, and start and end scale are randomized in
 * Start. It then fades, grows and rises until its lifetime ends and it destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LaserShotSmoke : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    private float timeToLive;
    private float speed;
    private float spawnTime;
    private float minScale;
    private float maxScale;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        timeToLive = 0.5f + Random.value * 0.5f;
        speed = 1.5f + Random.value * 0.5f;
        minScale = 0.5f + Random.value * 0.25f;
        maxScale = 1f + Random.value * 0.5f;
        spawnTime = Time.time;
    }

    void Update()
    {
        // Clamped progress: with a 0.8 s life, at 0.4 s alpha is 0.5 and scale is halfway between
        // minScale and maxScale.
        float factor = (Time.time - spawnTime) / timeToLive;
        if (factor > 1) factor = 1;

        Vector3 p = transform.position;
        float alpha = 1 - factor;
        float scale = (maxScale - minScale) * factor + minScale;

        spriteRenderer.color = new Color(1, 1, 1, alpha);
        transform.position = new Vector2(p.x, p.y + speed * Time.deltaTime);
        transform.localScale = new Vector2(scale, scale);

        if (Time.time - spawnTime > timeToLive)
        {
            Destroy(gameObject);
        }
    }
}
