/*
 * A collectible key that bobs and pulses its four glow sprites until the player's collider enters
 * its trigger. It then adds its color to the door key manager, plays a sound and runs a
 * three-stage fade before destroying itself. Start caches the child renderers and the starting
 * position. Update animates the idle key only while fadeStarted is false, and the Fade coroutine
 * takes over once the trigger sets that flag.
 */
using System.Collections;
using UnityEngine;

public class DoorKey : MonoBehaviour
{
    private readonly string Key = "Key";
    private readonly string GlowTop = "Glow Top";
    private readonly string GlowBottom = "Glow Bottom";
    private readonly string GlowLeft = "Glow Left";
    private readonly string GlowRight = "Glow Right";

    public DoorKeyColor keyColor;

    private SpriteRenderer keyRenderer;
    private SpriteRenderer glowTopRenderer;
    private SpriteRenderer glowBottomRenderer;
    private SpriteRenderer glowLeftRenderer;
    private SpriteRenderer glowRightRenderer;

    private float keyX;
    private float keyY;

    private bool fadeStarted;

    void Start()
    {
        keyRenderer = transform.Find(Key).GetComponent<SpriteRenderer>();
        glowTopRenderer = transform.Find(GlowTop).GetComponent<SpriteRenderer>();
        glowBottomRenderer = transform.Find(GlowBottom).GetComponent<SpriteRenderer>();
        glowLeftRenderer = transform.Find(GlowLeft).GetComponent<SpriteRenderer>();
        glowRightRenderer = transform.Find(GlowRight).GetComponent<SpriteRenderer>();

        // Stored once, so the hover is an offset from where the key stood at Start. Update writes
        // world positions directly from these values.
        keyX = transform.position.x;
        keyY = transform.position.y;
    }

    void Update()
    {
        if (!fadeStarted)
        {
            // hover runs from -1 to 1 at 4 rad/s and becomes up to 0.15 units of lift. glow runs
            // from 0.1 to 0.7 alpha at 6 rad/s.
            float hover = Mathf.Sin(Time.time * 4);
            float glow = 0.4f + Mathf.Sin(Time.time * 6) * 0.3f;
            // The glows take the key sprite's color and only the alpha pulses.
            var r = keyRenderer.color.r;
            var g = keyRenderer.color.g;
            var b = keyRenderer.color.b;

            glowTopRenderer.color = new Color(r, g, b, glow);
            glowBottomRenderer.color = new Color(r, g, b, glow);
            glowLeftRenderer.color = new Color(r, g, b, glow);
            glowRightRenderer.color = new Color(r, g, b, glow);

            keyRenderer.transform.position = new Vector2(keyX, keyY + hover * 0.15f);
            glowTopRenderer.transform.position = new Vector2(keyX, keyY + hover * 0.15f);
            glowBottomRenderer.transform.position = new Vector2(keyX, keyY + hover * 0.15f);
            glowLeftRenderer.transform.position = new Vector2(keyX, keyY + hover * 0.15f);
            glowRightRenderer.transform.position = new Vector2(keyX, keyY + hover * 0.15f);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // The flag stops a second entry from adding the key twice.
        if (!fadeStarted && collision.gameObject.name == Objects.Player.Collider)
        {
            fadeStarted = true;

            // Keeps the current pulsing alpha so the last fade stage starts from it with no jump.
            var startColor = glowTopRenderer.color;
            var manager = GameManager.GetDoorKeyManager();

            manager.AddKey(keyColor);
            SoundManager.PlayOnce(Audio.PLAYER_KEY_COLLECT);

            StartCoroutine(Fade(startColor));
        }
    }

    IEnumerator Fade(Color startColor)
    {
        float angle = 0;
        float scale = 1;
        float alpha = startColor.a;

        // Stage one: angle rises to π at 15 rad/s, about 0.21 seconds. The scale is 1+sin, so it
        // peaks at 2 and returns near 1.
        while (angle < Mathf.PI)
        {
            angle += Time.deltaTime * 15;
            scale = 1 + Mathf.Sin(angle) * 1;

            keyRenderer.transform.localScale = new Vector2(scale, scale);

            yield return null;
        }

        // Stage two: the key shrinks 15 units per second and is clamped at 0. From a scale of
        // about 1 this takes around 0.07 seconds.
        while (scale > 0)
        {
            scale -= Time.deltaTime * 15;

            if (scale < 0)
            {
                scale = 0;
            }

            keyRenderer.transform.localScale = new Vector2(scale, scale);

            yield return null;
        }

        // Stage three: only the glows fade, losing 0.25 alpha per second. Starting from 0.7 this
        // takes about 2.8 seconds.
        while (alpha > 0)
        {
            alpha -= Time.deltaTime * 0.25f;

            glowTopRenderer.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
            glowBottomRenderer.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
            glowLeftRenderer.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
            glowRightRenderer.color = new Color(startColor.r, startColor.g, startColor.b, alpha);

            yield return null;
        }

        // The object is removed only after all three stages have finished.
        Destroy(gameObject);

        yield return null;
    }
}
