/*
 * A floating pickup that bobs and pulses its alpha while visible until the player's collider
 * touches it. On pickup it tells the Player, moves down by yOffset at 1.25 scale and switches the
 * animator to its collected state. From then on it drifts sideways at half the player's horizontal
 * speed at pickup.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ThunderItem : SelfDestroyable
{
    private readonly float amplitude = 0.15f;
    private readonly float angleSpeed = 4;
    private readonly float yOffset = 1.6625f;

    private SpriteRenderer spriteRenderer;
    private Animator animator;

    private float startX;
    private float startY;
    private float angle;
    private float playerVelocityX;

    private bool collected;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();

        startX = transform.position.x;
        startY = transform.position.y;
        // The phase depends on x, so items at different x bob out of step. Example: startX 6 gives
        // a phase of 3 rad.
        angle += startX / 2;

        // Starts the current animation at a random point so items do not animate in sync.
        animator.Play(string.Empty, 0, Random.value);
    }

    void Update()
    {
        if (collected)
        {
            transform.position = new Vector2(transform.position.x + playerVelocityX * Time.deltaTime, transform.position.y);
        }

        if (!collected)
        {
            if (spriteRenderer.isVisible)
            {
                // Height stays within 0.15 of startY and alpha runs from 0.8 to 1.0, twice as fast
                // as the bob.
                var height = startY + Mathf.Sin(angle) * amplitude;
                var alpha = Mathf.Sin(angle * 2) * 0.1f + 0.9f;

                transform.position = new Vector2(startX, height);
                spriteRenderer.color = new Color(1, 1, 1, alpha);
            }

            // The angle advances even when the item is off-screen, so the bob keeps its timing.
            angle += Time.deltaTime * angleSpeed;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collected && collision.name == Objects.Player.Collider)
        {
            collected = true;

            // The touching collider is a child, and the Player and Rigidbody2D are read from its
            // parent.
            var playerObject = collision.gameObject.transform.parent;
            var rigidbody = playerObject.GetComponent<Rigidbody2D>();
            var player = playerObject.GetComponent<Player>();

            if (player)
            {
                player.OnThunderCollected();
            }

            if (rigidbody)
            {
                // Read once at pickup. Update then moves the item at this fixed speed.
                playerVelocityX = rigidbody.velocity.x / 2;
            }

            transform.localScale = new Vector2(1.25f, 1.25f);
            transform.position = new Vector2(startX, startY - yOffset);
            animator.SetBool(Objects.ThunderItem.Animation.CollectedState, true);

            SoundManager.PlayOnce(Audio.PLAYER_THUNDER_COLLECT);
        }
    }
}
