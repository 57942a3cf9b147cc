/*
 * Plays a short flash that fades and grows over Objects.Laser.BangTimeToLive, then leaves a smoke
 * puff if one is set and removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LaserBang : MonoBehaviour
{
    public LaserShotSmoke smokeCloud;

    private SpriteRenderer spriteRenderer;
    private float spawnTime;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spawnTime = Time.time;
    }
    
    void Update()
    {
        // Progress from 0 to 1, clamped: halfway through, alpha is 0.5 and scale is 1.0, on a
        // range from 0.5 to 1.5.
        float factor = (Time.time - spawnTime) / Objects.Laser.BangTimeToLive;
        if (factor > 1) factor = 1;

        float alpha = 1 - factor;
        float scale = 0.5f + factor;

        spriteRenderer.color = new Color(1, 1, 1, alpha);
        transform.localScale = new Vector2(scale, scale);

        if (Time.time - spawnTime > Objects.Laser.BangTimeToLive)
        {
            if (smokeCloud)
            {
                Vector3 p = transform.position;
                // The smoke lands within 0.1 units left or right of the flash.
                Instantiate(smokeCloud, new Vector2(
                    p.x + Random.value * 0.2f - 0.1f,
                    p.y),
                    Quaternion.identity);
            }

            Destroy(gameObject);
        }
    }
}
