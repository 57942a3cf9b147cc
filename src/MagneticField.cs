/*
 * Drives a powered field whose BoxCollider2D hangs down from the object's Y and shrinks to stop at
 * the nearest obstacle. Update enables the collider from the wire's power, recomputes top and
 * bottom, and scrolls a column of wave sprites upward with fades at both ends. A ScanDepth
 * coroutine linecasts along both collider edges every 0.25 s and resizes the collider. Depth
 * starts at 0, so the field is empty until the first scan, and each power change plays a
 * rate-limited sound.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class MagneticField : MonoBehaviour
{
    public SpriteRenderer wave;
    public Wire wire;

    private const int maxHitPoints = 10;

    private BoxCollider2D boxCollider;
    private float spriteHeight;
    private float top;
    private float bottom;
    private float center;
    private float depth;
    private float maxDepth;
    private SpriteRenderer[] sprites;
    private int collidersLayerMask;
    private Coroutine scanCoroutine;
    private bool restartCoroutines;
    private bool prevHasPower;

    private readonly float MagnetSoundInterval = 1.7f;
    private float lastMagnetSoundTime = float.MinValue;
    /// <summary>
    /// Reused buffer for linecasts; hits beyond the first 10 are not reported.
    /// </summary>
    private readonly RaycastHit2D[] hitPointResults = new RaycastHit2D[maxHitPoints];
    private float fieldCenterY;

    private void Start()
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer)
        {
            // The object's own sprite is hidden; only the instantiated waves are drawn.
            spriteRenderer.enabled = false;
        }
        if (wave == null)
        {
            throw new System.Exception("Assign magnetic field wave game object");
        }
        boxCollider = GetComponent<BoxCollider2D>();
        spriteHeight = wave.bounds.size.y;
        collidersLayerMask = LayerMask.GetMask(new string[] { "Colliders" });
        // Creates enough waves to cover the collider height, plus one. For example, height 5 and
        // sprite height 2 give 3 waves.
        var count = (int)(boxCollider.bounds.size.y / spriteHeight) + 1;
        sprites = new SpriteRenderer[count];
        center = boxCollider.transform.position.x;
        // The full height and offset at Start define the maximum field, and later resizes are
        // measured against them.
        maxDepth = boxCollider.bounds.size.y;
        fieldCenterY = boxCollider.offset.y;
        depth = 0.0f;
        SetFieldDepth(depth);
        UpdateBounds();
        for (var i = 0; i < count; i++)
        {
            var position = new Vector2(center, top - spriteHeight * i);
            sprites[i] = Instantiate(wave, position, Quaternion.identity);
            sprites[i].transform.parent = transform;
        }
    }

    private void UpdateBounds()
    {
        // Top is the object's Y, and bottom follows the collider's current height, so the waves
        // fade at the current end of the field.
        top = transform.position.y;
        bottom = top - boxCollider.bounds.size.y;
    }

    private void AnimateWaves()
    {
        for (var i = 0; i < sprites.Length; ++i)
        {
            var spriteRenderer = sprites[i];
            Vector2 position = spriteRenderer.transform.position;
            Vector2 newPosition = new Vector2(position.x,
                position.y + Time.deltaTime * Objects.MagneticField.WaveSpeed);

            // A wave that passes the top wraps to count sprite heights below top, which keeps the
            // column continuous.
            if (newPosition.y > top)
            {
                newPosition = new Vector2(newPosition.x,
                    top - spriteHeight * sprites.Length);
            }
            // Alpha ramps up across the lowest sprite height above bottom and down across the
            // highest sprite height below top. For example, with top 10, sprite height 1 and a
            // wave at 9.5, alpha is 1 - (9.5 - 10 + 1) = 0.5.
            if (newPosition.y < bottom + spriteHeight)
            {
                var phase = (newPosition.y - bottom) / spriteHeight;
                spriteRenderer.color = new Color(1, 1, 1, phase);
            }
            else if (newPosition.y > top - spriteHeight)
            {
                var phase = 1 - (newPosition.y - top + spriteHeight) / spriteHeight;
                spriteRenderer.color = new Color(1, 1, 1, phase);
            }
            else
            {
                spriteRenderer.color = Color.white;
            }
            spriteRenderer.transform.position = newPosition;
        }
    }

    private void SetFieldDepth(float value)
    {
        if (value > maxDepth)
        {
            depth = maxDepth;
        }
        else if (value < 0.0f)
        {
            depth = 0.0f;
        }
        else
        {
            depth = value;
        }
        var size = boxCollider.size;
        var offset = boxCollider.offset;
        // Shifts the center so the top edge stays fixed as the height changes. With maxDepth 4 and
        // depth 1, the offset moves up by 1.5, and 1.5 + 0.5 equals the original half height of 2.
        var fieldY = fieldCenterY + (maxDepth - depth) / 2;
        size.y = depth;
        boxCollider.size = size;
        boxCollider.offset = new Vector2(offset.x, fieldY);
    }

    private float GetDepth(bool toLeft)
    {
        // Casts straight down from top along the left or right collider edge, for the full
        // maxDepth, against the Colliders layer. No hit means full depth; otherwise the nearest
        // hit distance is used.
        var x = transform.position.x + boxCollider.bounds.extents.x * (toLeft ? -1 : 1);
        var begin = new Vector2(x, top);
        var end = new Vector2(x, top - maxDepth);
        var count = Physics2D.LinecastNonAlloc(begin, end, hitPointResults, collidersLayerMask);
        if (count == 0)
        {
            Debug.DrawLine(begin, end, Color.white);
            return maxDepth;
        }
        var hitDepth = GetMinDistance(hitPointResults, count);
        end = new Vector2(x, top - hitPointResults[0].distance);
        Debug.DrawLine(begin, end, Color.white);
        return hitDepth;
    }

    private float GetMinDistance(RaycastHit2D[] hitPoints, int count)
    {
        // Returns the smallest distance among the first count hits, or 0 when there are none.
        if (count > 0)
        {
            var distance = float.MaxValue;
            for (var i = 0; i < count; ++i)
            {
                var myDistance = hitPoints[i].distance;
                if (myDistance < distance)
                {
                    distance = myDistance;
                }
            }
            return distance;
        }
        return 0;
    }

    private IEnumerator ScanDepth()
    {
        while (gameObject != null)
        {
            // Skips scanning while unpowered, so the depth from the last powered scan is kept.
            if (boxCollider.enabled)
            {

                var depthLeft = GetDepth(true);
                var depthRight = GetDepth(false);
                // Uses the shorter edge, so the field stops at the highest obstacle under either
                // side.
                depth = Mathf.Min(depthLeft, depthRight);
                SetFieldDepth(depth);
            }
            yield return new WaitForSeconds(0.25f);
        }
        yield return null;
    }

    private void CheckCoroutinesToRestart()
    {
        // OnEnable runs before Start, so the scan is started here from Update, after Start has set
        // boxCollider and top.
        if (restartCoroutines)
        {
            restartCoroutines = false;
            StartCoroutine(ScanDepth());
        }
    }

    private void CheckInputPower()
    {
        if (wire)
        {
            var hasPower = wire.HasPower();
            boxCollider.enabled = hasPower;
            PlayMagnetSoundOnPowerChange(hasPower);
        }
        else
        {
            boxCollider.enabled = false;
        }
        // Recorded after the sound check so the next frame can detect on/off edges.
        prevHasPower = boxCollider.enabled;
    }

    private void PlayMagnetSoundOnPowerChange(bool hasPower)
    {
        // Plays at most one power sound per 1.7 s. An edge inside that window stays silent and is
        // not replayed later.
        if (Time.time - lastMagnetSoundTime > MagnetSoundInterval)
        {
            if (hasPower && !prevHasPower)
            {
                lastMagnetSoundTime = Time.time;
                SoundManager.PlayOnce(Audio.MAGNET_POWER_ON);
            }
            else if (!hasPower && prevHasPower)
            {
                lastMagnetSoundTime = Time.time;
                SoundManager.PlayOnce(Audio.MAGNET_POWER_OFF);
            }
        }
    }

    private void OnEnable()
    {
        restartCoroutines = true;
    }

    private void Update()
    {
        CheckCoroutinesToRestart();
        CheckInputPower();
        // Bounds are refreshed each frame before AnimateWaves uses them.
        UpdateBounds();
        AnimateWaves();
    }
}
