/*
 * Hits the player with SPIKES on every frame in which the spikes sprite is visible and its
 * collider touches the player's child collider. This repeats for as long as contact lasts, not
 * only on entry. The player and its collider are looked up once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Spikes : MonoBehaviour
{
    private Player player;
    private SpriteRenderer spriteRenderer;
    private BoxCollider2D spikesCollider;
    private BoxCollider2D playerCollider;

    void Start()
    {
        player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
        playerCollider = player.transform.Find(Objects.Player.Collider).GetComponent<BoxCollider2D>();

        spikesCollider = GetComponent<BoxCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (spriteRenderer.isVisible && spikesCollider.IsTouching(playerCollider))
        {
            player.Hit(HitSource.SPIKES);
        }
    }
}
