/*
 * Shows a health bar for one BreakableEntity that appears when its health changes, holds for three
 * seconds, then fades out over half a second. Start checks the entity and launches Process, a
 * per-frame coroutine. Process eases the bar's width toward the health fraction, tints the bar by
 * that fraction, and destroys the bar once health reaches zero.
 */
using UnityEngine;
using System.Collections;

public class MobHealthIndicator: MonoBehaviour
{
    public BreakableEntity entity;
    SpriteRenderer border;
    SpriteRenderer indicator;
    float changeTime;

    private readonly string indicatorName = "Indicator";
    private readonly float keepTime = 3.0f;
    private readonly float fadeTime = 0.5f;

    void Start()
    {
        border = GetComponent<SpriteRenderer>();
        // Expects a child named Indicator with a SpriteRenderer; that child's x scale is the bar's
        // width.
        indicator = transform.Find(indicatorName).GetComponent<SpriteRenderer>();
        // Unity's bool conversion makes a destroyed entity count as unset too.
        if (entity) {
            StartCoroutine(Process());
        } else {
            Debug.LogError("Breakable entity is not set");
            Destroy(gameObject);
        }
    }

    void SetAlpha(float value) {
        Color prev = indicator.color;
        border.color = new Color(1.0f, 1.0f, 1.0f, value);
        indicator.color = new Color(prev.r, prev.g, prev.b, value);
    }

    IEnumerator Process() {
        SetAlpha(0);
        int prevHealth = entity.health;
        // While sleep is set, the bar stays at its last alpha and health is polled every 0.05 s,
        // with scaling and tinting skipped until health changes again.
        bool sleep = true;
        while (true) {
            if (entity.health <= 0) { break; }
            if (entity.health != prevHealth) {
                changeTime = Time.time;
                prevHealth = entity.health;
                sleep = false;
                SetAlpha(1);
            }
            if (sleep) {
                yield return new WaitForSeconds(0.05f);
                continue;
            }
            if (Time.time - changeTime > keepTime) {
                // Fade progress: 3.25 s after the last change, value is 0.25 / 0.5 = 0.5, so alpha
                // is 0.5; past 3.5 s it clamps to 1 and the loop sleeps.
                float value = (Time.time - changeTime - keepTime) / fadeTime;
                if (value > 1) {
                    value = 1;
                    sleep = true;
                }
                SetAlpha(1 - value);
            }
            float curScale = indicator.transform.localScale.x;
            float newScale = (float)entity.health / entity.GetInitialHealth();
            float delta = curScale - newScale;
            float alpha = indicator.color.a;
            float scaleSpeed = entity.immortal ? 3 : 7;
            // Eases toward the target by a share of the remaining gap each frame, e.g. at 60 fps
            // with speed 7 about 11.7% of the gap closes per frame; immortal entities ease more
            // slowly.
            indicator.transform.localScale = new Vector2(curScale - delta * Time.deltaTime * scaleSpeed, 1.0f);
            // Keeps the bar's own x scale at plus or minus 1, matching the sign of the entity's
            // world scale.
            transform.localScale = new Vector2(entity.transform.lossyScale.x > 0 ? 1.0f : -1.0f, 1.0f);
            // Colour bands use the target fraction, not the eased width: above 0.5 green, above
            // 0.25 yellow, otherwise red, keeping the alpha set by the fade.
            if (newScale > 0.5) {
                indicator.color = new Color(0.25f, 1.0f, 0.25f, alpha);
                border.color = new Color(0.25f, 1.0f, 0.25f, alpha);
            }
            else if (newScale > 0.25) {
                indicator.color = new Color(1.0f, 1.0f, 0.25f, alpha);
                border.color = new Color(1.0f, 1.0f, 0.25f, alpha);
            }
            else {
                indicator.color = new Color(1.0f, 0.25f, 0.25f, alpha);
                border.color = new Color(1.0f, 0.25f, 0.25f, alpha);
            }
            yield return null;
        }
        Destroy(gameObject);
        yield return null;
    }
}
