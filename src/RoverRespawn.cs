/*
 * Checks every 3 seconds. When no flash is playing and no rover exists, it shows the flash sprite
 * and runs its animator. The parent's sprite is hidden at Start. Respawn creates a rover 0.822
 * units below the parent, facing by lookLeft. StopAnimationOnRespawn pauses and hides the flash
 * only once a rover exists, and that allows the next cycle. The sound methods play only while the
 * flash is visible.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RoverRespawn : MonoBehaviour
{
    private readonly string FlashName = "Flash";
    private readonly float roverRespawnOffsetY = 0.822f;

    public GameObject rover;
    public bool lookLeft;

    private SpriteRenderer rootRenderer;
    private SpriteRenderer flashRenderer;
    private Animator animator;
    private GameObject roverInstance;
    private GameObject player;
    private bool playingFlash;

    void Start()
    {
        player = Objects.FindByName(Objects.Player.Name).gameObject;
        rootRenderer = transform.parent.GetComponent<SpriteRenderer>();
        flashRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();

        // hide transform gate
        rootRenderer.enabled = false;

        StartCoroutine(AI());
    }

    IEnumerator AI()
    {
        while (gameObject)
        {
            // A destroyed rover counts as missing under Unity's object check, so a new flash
            // starts within 3 seconds after it is gone.
            if (!playingFlash && !roverInstance)
            {
                StartAnimation();
            }
            
            yield return new WaitForSeconds(3);
        }

        yield return null;
    }

    void StartAnimation()
    {
        playingFlash = true;
        animator.speed = 1; // play
        flashRenderer.enabled = true;
    }

    public void Respawn()
    {
        var pos = transform.parent.position;

        roverInstance = Instantiate(rover, new Vector2(pos.x, pos.y - roverRespawnOffsetY), Quaternion.identity);
        // A negative x scale mirrors the rover to face left.
        roverInstance.transform.localScale = new Vector2(lookLeft ? -1 : 1, 1);
    }
    
    public void StopAnimationOnRespawn()
    {
        // Does nothing before Respawn has made a rover, so the flash keeps playing.
        if (roverInstance)
        {
            playingFlash = false;
            animator.speed = 0;
            flashRenderer.enabled = false;
        }
    }

    public void PlayBangSound()
    {
        // Silent unless some camera renders the flash.
        if (flashRenderer.isVisible)
        {
            float pitch = 0.8f + Random.value * 0.4f;
            SoundManager.PlayOnceWithPitch(Audio.LOLLY_TRANSFORM_BANG, pitch);
        }
    }

    public void PlayTransformSound()
    {
        if (flashRenderer.isVisible)
        {
            SoundManager.PlayOnce(Audio.LOLLY_TRANSFORM);
        }
    }
}
