/*
 * Draws a timed laser ray made of three child sprites: a source, a stretchable beam, and a drain
 * at the beam's far end. Shoot shows them and starts a three-second shot. While shooting, each
 * Update raycasts from beam to drain, shortens the beam to the nearest wall, sprays smoke there,
 * cuts the first rope in range, flickers the sprites, and hides everything once the time is up.
 * StopShoot only moves the start time, so the normal fade ends the shot.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaserRay : MonoBehaviour
{
    private const int maxHitPoints = 10;
    
    public Sprite sourceSprite1;
    public Sprite sourceSprite2;
    
    public Sprite beamSprite1;
    public Sprite beamSprite2;
    
    public Sprite drainSprite1;
    public Sprite drainSprite2;
    
    public GameObject smokeCloud;
    
    private SpriteRenderer sourceRenderer;
    private SpriteRenderer beamRenderer;
    private SpriteRenderer drainRenderer;
    
    /// <summary>
    /// These child names are looked up in Start; Drain must be a child of Beam, not of this object.
    /// </summary>
    private readonly string sourceName = "Source";
    private readonly string beamName = "Beam";
    private readonly string drainName = "Drain";
    
    private readonly float beamFadeTime = 0.2f;
    /// <summary>
    /// Beam length is clamped to this range, and 100 is also the raycast distance.
    /// </summary>
    private readonly float minBeamLength = 0.5f;
    private readonly float maxBeamLength = 100f;
    private readonly float shootDuration = 3f;
    private readonly float smokePeriod = 0.01f;
    
    private readonly RaycastHit2D[] collidersHitPointResults = new RaycastHit2D[maxHitPoints];
    private readonly RaycastHit2D[] ropeHitPointResults = new RaycastHit2D[maxHitPoints];
    
    private int collidersLayerMask;
    private int ropeLayerMask;
    
    /// <summary>
    /// beamLength is the length that matches beam x scale 1; length is the current length the beam
    /// is stretched to.
    /// </summary>
    private float beamLength;
    private float length;
    private float shootTime;
    private bool shooting;

    private float lastSmokeTime;

    // Use this for initialization
    void Start()
    {
        // Start must run before Shoot, since every renderer that Shoot and Update use is found
        // here.
        sourceRenderer = transform.Find(sourceName).GetComponent<SpriteRenderer>();
        beamRenderer = transform.Find(beamName).GetComponent<SpriteRenderer>();
        drainRenderer = beamRenderer.transform.Find(drainName).GetComponent<SpriteRenderer>();

        collidersLayerMask = LayerMask.GetMask("Colliders");
        ropeLayerMask = LayerMask.GetMask("Rope");
        
        beamLength = 1.2f;
        length = beamLength;

        CheckLengthBounds();
    }

    // Update is called once per frame
    void Update()
    {
        if (shooting)
        {
            Vector3 origin = beamRenderer.transform.position;
            Vector3 target = drainRenderer.transform.position;
            // The direction follows the beam's orientation because the drain sits at its far end;
            // the raycast still runs the full 100 units whatever the current length.
            Vector3 direction = target - origin;
            
            // Get points under the laser
            
            int collidersHitCount = Physics2D.RaycastNonAlloc(
                origin, direction,
                collidersHitPointResults, maxBeamLength,
                collidersLayerMask
            );
            
            int ropeHitCount = Physics2D.RaycastNonAlloc(
                origin, direction,
                ropeHitPointResults, maxBeamLength,
                ropeLayerMask
            );
            
            // Calculate laser height
            
            if (collidersHitCount == 0)
            {
                length = maxBeamLength;
            }
            else
            {
                // The nearest wall decides the length; for example, hits at 7 and 3 give a length
                // of 3.
                int i = GetPointIndexWithMinDistance(collidersHitCount);
                length = collidersHitPointResults[i].distance;
                
                MakeSmoke(collidersHitPointResults[i].point);
            }
            
            // Break ropes
            
            if (ropeHitCount > 0)
            {
                // Only the first rope result is broken each frame, and it is cut at the height
                // where the ray hits it; a rope behind the wall the beam stops at is left whole.
                RaycastHit2D hit = ropeHitPointResults[0];
                if (hit && hit.collider && hit.distance <= length)
                {
                    Rope rope = hit.collider.GetComponent<Rope>();
                    
                    if (rope)
                    {
                        rope.Break(hit.point.y);
                    }
                }
            }
            
            // Other side effects
            
            CheckLengthBounds();
            BlinkLaser();
            
            // Beam x scale stretches with length while the drain, a child of the beam, gets the
            // inverse so it keeps its size: a length of 3 gives 2.5 and 0.4.
            float factor = length / beamLength;
            
            // Fix beam and drain height
            Vector3 beamScale = beamRenderer.transform.lossyScale;
            Vector3 drainScale = drainRenderer.transform.lossyScale;
            
            beamRenderer.transform.localScale = new Vector2(factor, beamScale.y);
            drainRenderer.transform.localScale = new Vector2(1 / factor, drainScale.y);
            
            // Cut off laser after time threshold
            
            if (Time.time - shootTime > shootDuration)
            {
                if (shooting)
                {
                    SoundManager.StopSound(Audio.ROVER_LASER_BEAM);
                }
                
                shooting = false;
                SetLaserVisible(false);
            }
        }
    }

    void CheckLengthBounds()
    {
        if (length < minBeamLength)
        {
            length = minBeamLength;
        }
        else if (length > maxBeamLength)
        {
            length = maxBeamLength;
        }
    }
    
    /// <summary>
    /// Scans the first count collider hits; ties keep the earlier index.
    /// </summary>
    private int GetPointIndexWithMinDistance(int count)
    {
        float min = float.MaxValue;
        int found = 0;
        
        for (int i = 0; i < count; i++)
        {
            RaycastHit2D current = collidersHitPointResults[i];
            if (current.distance < min)
            {
                min = current.distance;
                found = i;
            }
        }
        
        return found;
    }
    
    // Visuals
    
    private void BlinkLaser()
    {
        // One roll both picks the sprite set and sets brightness between 0.8 and 1, so frames
        // brighter than 0.9 use the first sprites.
        float dice = Random.value;
        bool useFirstSprites = dice > 0.5f;
        float brightness = 0.8f + dice * 0.2f;
        
        Color color = new Color(brightness, brightness, brightness, 1); 
        
        // Fade out
        if (Time.time - shootTime > shootDuration - beamFadeTime)
        {
            // Over the last 0.2 s, alpha runs from 1 to 0 and white replaces the flicker tint: at
            // 2.9 s elapsed, alpha is 0.5.
            float alpha = 1 - ((Time.time - shootTime - shootDuration + beamFadeTime) * (1 / beamFadeTime));
            color = new Color(1, 1, 1, alpha);
        }
        
        // Use sprite and colors with new values
        
        sourceRenderer.sprite = useFirstSprites ? sourceSprite1 : sourceSprite2;
        beamRenderer.sprite = useFirstSprites ? beamSprite1 : beamSprite2;
        drainRenderer.sprite = useFirstSprites ? drainSprite1 : drainSprite2;
        
        sourceRenderer.color = color;
        beamRenderer.color = color;
        drainRenderer.color = color;
    }

    // Public methods
    
    public bool IsShooting()
    {
        return shooting;
    }

    public void Shoot()
    {
        // Sounds start only on a fresh shot; calling Shoot again while shooting just restarts the
        // three-second timer.
        if (!shooting)
        {
            SoundManager.PlayOnce(Audio.ROVER_LASER_START);
            SoundManager.PlayOnce(Audio.ROVER_LASER_BEAM);
        }
        
        shooting = true;
        shootTime = Time.time;
        
        SetLaserVisible(true);
    }

    public void StopShoot()
    {
        // Sets elapsed time to 2.8 s, so the fade begins now and the shot ends 0.2 s later.
        shootTime = Time.time - shootDuration + beamFadeTime;
    }

    private void SetLaserVisible(bool visible)
    {
        sourceRenderer.gameObject.SetActive(visible);
        beamRenderer.gameObject.SetActive(visible);
        drainRenderer.gameObject.SetActive(visible);
    }

    private void MakeSmoke(Vector2 point)
    {
        // At most one puff is made per 0.01 s; each gets a random life, rise speed and scales, set
        // before its Start runs.
        if (Time.time - lastSmokeTime > smokePeriod)
        {
            lastSmokeTime = Time.time;
            
            // Puffs spread up to 0.1 units sideways and up to 0.1 above the hit point.
            float x = point.x + Random.value * 0.2f - 0.1f;
            float y = point.y + Random.value * 0.1f;

            LaserDrainSmoke smoke = Instantiate(smokeCloud, new Vector2(x, y), Quaternion.identity)
                .GetComponent<LaserDrainSmoke>();
            
            smoke.timeToLive = 3f + Random.value * 0.6f;
            smoke.speed = 0.65f + Random.value * 0.2f;
            smoke.minScale = 0.1f + Random.value * 0.1f;
            smoke.maxScale = 1f + Random.value * 0.5f;
        }
    }
}
