using UnityEngine;

/// <summary>
/// Invisible trigger zone sized from its sprite that sets the camera zoom when the player enters.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class CameraZoomArea : MonoBehaviour
{
    public Zoom zoom;

    private SpriteRenderer spriteRenderer;
    private Player player;

    void Awake()
    {
        // Looks up the player once, so the player object must already exist when this zone awakes.
        player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // create collider with zoom area size
        var boxCollider = gameObject.AddComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
        // Bounds are in world space and the collider size is local, so the zone's scale is divided out.
        boxCollider.size = new Vector2(spriteRenderer.bounds.size.x / transform.lossyScale.x, spriteRenderer.bounds.size.y / transform.lossyScale.y);

        // hide sprite
        spriteRenderer.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the player's dedicated collider child counts, not other colliders on the player.
        if (collision.gameObject.name == Objects.Player.Collider)
        {
            player.SetCameraZoom(zoom);
        }
    }
}
