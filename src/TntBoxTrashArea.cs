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
        // Uses world bounds with the scale divided out (the collider size is local), so the collider matches the sprite as drawn.
        boxCollider.size = new Vector2(spriteRenderer.bounds.size.x / transform.lossyScale.x, spriteRenderer.bounds.size.y / transform.lossyScale.y);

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
