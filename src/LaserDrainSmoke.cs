/*
 * Animates one smoke puff that rises and grows from minScale toward maxScale over timeToLive, then
 * destroys itself; a spawner may set the public fields right after Instantiate.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LaserDrainSmoke : MonoBehaviour
{
    public float timeToLive = 2f;
    public float speed = 2f;
    public float minScale = 0.15f;
    public float maxScale = 1f;
    
    private SpriteRenderer spriteRenderer;
    private float spawnTime;
    
    // Use this for initialization
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spawnTime = Time.time;
        spriteRenderer.transform.localScale = new Vector2(0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        float x = transform.position.x;
        float y = transform.position.y;
        
        // Scale is not clamped and alpha is one minus scale, so the defaults of 0.15 to 1 over 2 s
        // leave the puff fully transparent at 2 s.
        float scale = (maxScale - minScale) * (Time.time - spawnTime) / timeToLive + minScale; 
        float alpha = 1 - scale;

        transform.position = new Vector2(x, y + speed * Time.deltaTime);
        transform.localScale = new Vector2(scale, scale);
        spriteRenderer.color = new Color(1, 1, 1, alpha);

        if (Time.time - spawnTime > timeToLive)
        {
            Destroy(gameObject);
        }
    }
}
