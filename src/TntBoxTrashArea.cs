using UnityEngine;

/// <summary>
/// Invisible zone sized from its sprite that destroys anything tagged "TNT Box" entering it.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class TntBoxTrashArea : MonoBehaviour
{
    private const string TntBoxTag = "TNT Box";
    
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        // create collider with trash area size
        var boxCollider = gameObject.AddComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
        // Uses world bounds, so the collider matches the sprite as drawn, including its scale.
        boxCollider.size = new Vector2(spriteRenderer.bounds.size.x, spriteRenderer.bounds.size.y);

        // hide sprite
        spriteRenderer.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == TntBoxTag)
        {
            Destroy(collision.gameObject);
        }
    }
}
