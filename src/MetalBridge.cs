/*
 * Slides a platform between a closed and an opened X beside a wheel, turning the wheel as if the
 * platform rolled over it. Start works out both end positions from the sprite sizes and from which
 * side of the wheel the platform starts on, then snaps the platform to the current power state.
 * Update moves it toward the target at a fixed speed, restarts a sliding sound on every state
 * change and stops the sound when an end is reached.
 */
using UnityEngine;

public class MetalBridge : MonoBehaviour
{
    public Wire wire;
    public bool inverse;

    private readonly Vector3 rotationAxis = new Vector3(0.0f, 0.0f, 1.0f);
    private readonly float moveSpeed = 3.0f;

    private GameObject platform;
    private GameObject wheel;
    private float leftX;
    private float rightX;
    private float radius;
    private bool rightSided;
    private bool opened;
    private bool soundPlaying;

    private void Start()
    {
        platform = transform.Find(Objects.MetalBridge.Platform).gameObject;
        wheel = transform.Find(Objects.MetalBridge.Wheel).gameObject;
        var platformRenderer = platform.GetComponent<SpriteRenderer>();
        var wheelRenderer = wheel.GetComponent<SpriteRenderer>();
        var platformY = platform.transform.position.y;
        radius = wheelRenderer.bounds.extents.y;
        opened = IsOpened();
        // The placed position is the closed one. The opened position pulls the platform back over
        // the wheel, so its outer edge lines up with the wheel's edge on the same side. For a
        // right-sided bridge, leftX = wheelX - platform half-width + wheel half-width puts the
        // platform's right edge at the wheel's right edge.
        rightSided = platform.transform.position.x > wheel.transform.position.x;
        if (rightSided)
        {
            rightX = platform.transform.position.x;
            leftX = wheel.transform.position.x - platformRenderer.bounds.extents.x + wheelRenderer.bounds.extents.x;
            platform.transform.position = new Vector2(opened ? leftX : rightX, platformY);
        }
        else
        {
            rightX = wheel.transform.position.x + platformRenderer.bounds.extents.x - wheelRenderer.bounds.extents.x;
            leftX = platform.transform.position.x;
            platform.transform.position = new Vector2(opened ? rightX : leftX, platformY);
        }
    }

    private void Update()
    {
        var platformX = platform.transform.position.x;
        var platformY = platform.transform.position.y;
        var prevOpened = opened;
        opened = IsOpened();
        // Any flip, even mid-slide, restarts the sound from the beginning.
        if (opened != prevOpened)
        {
            soundPlaying = true;
            SoundManager.StopSound(Audio.METAL_DOOR_OPENING);
            SoundManager.PlayOnce(Audio.METAL_DOOR_OPENING);
        }
        if (rightSided)
        {
            if (opened)
            {
                if (platformX > leftX)
                    platformX -= Time.deltaTime * moveSpeed;
            }
            else if (platformX < rightX)
                platformX += Time.deltaTime * moveSpeed;
        }
        else
        {
            if (opened)
            {
                if (platformX < rightX)
                    platformX += Time.deltaTime * moveSpeed;
            }
            else if (platformX > leftX)
                platformX -= Time.deltaTime * moveSpeed;
        }
        // Clamping at either end also stops the sound, which is how a finished slide goes quiet.
        if (platformX < leftX)
        {
            platformX = leftX;
            if (soundPlaying)
            {
                soundPlaying = false;
                SoundManager.StopSound(Audio.METAL_DOOR_OPENING);
            }
        }
        else if (platformX > rightX)
        {
            platformX = rightX;
            if (soundPlaying)
            {
                soundPlaying = false;
                SoundManager.StopSound(Audio.METAL_DOOR_OPENING);
            }
        }
        var length = rightX - platformX;
        // Gives the degrees of rolling for the distance from rightX: length / radius in radians,
        // times 180/π. For example, radius 0.5 and length π/2 give 180 degrees.
        var angle = 180 * length / (Mathf.PI * radius);
        wheel.transform.rotation = Quaternion.AngleAxis(angle, rotationAxis);
        platform.transform.position = new Vector2(platformX, platformY);
    }

    private bool IsOpened()
    {
        // No wire counts as unpowered, and inverse swaps which state counts as opened.
        var powerOn = wire && wire.HasPower();
        return inverse ? !powerOn : powerOn;
    }
}
