/*
 * Tracks damage on a breakable sprite, such as dynamite, and turns a fatal hit into a delayed
 * explosion. Hit lowers health, flashes the sprite and any listed children with a highlight
 * material, and schedules a blast time once health reaches zero and an explosion object is
 * assigned. Update restores the materials after the flash and calls Explode when that time passes.
 * ExplodeObject then spawns a configured Explosion copy and destroys this object. Because
 * Explosion hits every BreakableEntity it touches, blasts can chain.
 */
using System.Collections;
using UnityEngine;

/// <summary>Controls breakable entities such as dynamite.</summary>
[RequireComponent(typeof(SpriteRenderer))]
public class BreakableEntity : MonoBehaviour {
    public int health = 1;
    public bool immortal;
    public bool explosionAffectsPlayer;
    public bool explosionAffectsBoxes;
    public bool explosionDoubleSize;
    public bool dynamiteBox;
    public float earthquakeValue = -1;
    public GameObject[] affectedChildren;
    public GameObject explosion;
    private SpriteRenderer spriteRenderer;
    private Material originalMaterial;
    private Material highlightMaterial;
    private float hitTime;
    private float explosionTime;
    private SpriteRenderer[] childSpriteRenderers;
    private Material[] childMaterials;
    private readonly float materialHighligtTime = 0.05f;
    private bool materialChanged = false;
    private bool hasExplosionFlag = false;
    private bool exploded;
    private int initialHealth;

    void Awake() {
        // Captured in Awake, before Start or any hit can change health, so the recovery loop and
        // GetInitialHealth see the configured value.
        initialHealth = health;
    }

    /// <summary>Initializes components.</summary>
    private void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        originalMaterial = spriteRenderer.material;
        highlightMaterial = Resources.Load<Material>("Highlight");

        // Save the materials of the children. 
        if (affectedChildren != null && affectedChildren.Length > 0) {
            // These are parallel arrays, so index i holds the renderer of affectedChildren[i] and
            // its original material. Children without a SpriteRenderer leave null slots, which the
            // later loops skip.
            childSpriteRenderers = new SpriteRenderer[affectedChildren.Length];
            childMaterials = new Material[affectedChildren.Length];
            for (int i = 0; i < affectedChildren.Length; i++) {
                childSpriteRenderers[i] = affectedChildren[i].GetComponent<SpriteRenderer>();
                if (childSpriteRenderers[i] != null) {
                    childMaterials[i] = childSpriteRenderers[i].material;
                }
            }
        }
        if (immortal) {
            StartCoroutine(RecoverHealth());
        }
    }

    /// <summary>Makes the health recover gradually.</summary>
    private IEnumerator RecoverHealth() {
        while (gameObject) {
            // Adds one point every 0.2 s up to initialHealth; for example, health goes from 1 back
            // to 3 in two ticks.
            if (health < initialHealth) {
                health++;
            }
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }

    /// <summary>Gives the delay for the matching hit source.</summary>
    /// <param name="source">the damage source</param>
    /// <returns>the delay for the explosion</returns>
    private float GetExplosionDelayForHitSource(HitSource source) {
        switch (source) {
            case HitSource.PLAYER_LASER: return 0;
            case HitSource.HURT: return 0;
            // Hits caused by explosions wait 0.25 to 0.8 s, so chained blasts go off one after
            // another rather than in the same frame.
            case HitSource.EXPLOSION: return 0.25f + Random.value * 0.55f;
        }
        return 0;
    }

    /// <summary>Damages the entity if applicable.</summary>
    /// <param name="source">the origin of the hit to detrmine lightup effect params</param>
    public void Hit(HitSource source) {
        hitTime = Time.time;
        // The HitSource value itself is the damage dealt.
        health -= (int) source;
        materialChanged = true;
        spriteRenderer.material = highlightMaterial;
        // Immortal entities are held at one health, so hits alone never schedule their explosion.
        if (immortal && health < 1) {
            health = 1;
        }
        // With no explosion object, a dead entity stays in the scene. Each further fatal hit
        // resets explosionTime, which can push the blast later.
        if (health <= 0 && explosion) {
            hasExplosionFlag = true;
            explosionTime = Time.time + GetExplosionDelayForHitSource(source);
        }
        if (childSpriteRenderers != null) {
            foreach(var childSpriteRenderer in childSpriteRenderers) { 
                if (childSpriteRenderer != null) {
                    childSpriteRenderer.material = highlightMaterial;
                }
            }
        }
    }

    /// <summary>Gets the starting health.</summary>
    /// <returns>the initial health</returns>
    public int GetInitialHealth() {
        return initialHealth;
    }

    /// <summary>Updates the entity every frame.</summary>
    private void Update() {
        // A new hit within 0.05 s moves hitTime forward and so extends the flash.
        if (materialChanged && Time.time - hitTime > materialHighligtTime) {
            materialChanged = false;
            spriteRenderer.material = originalMaterial;
            if (childSpriteRenderers != null) {
                for (int i = 0; i < childSpriteRenderers.Length; i++) {
                    var childSpriteRenderer = childSpriteRenderers[i];
                    var childMaterial = childMaterials[i];
                    if (childSpriteRenderer != null) {
                        childSpriteRenderer.material = childMaterial;
                    }
                }
            }
        }
        if (hasExplosionFlag && Time.time > explosionTime) {
            hasExplosionFlag = false;
            Explode();
        }
    }

    /// <summary>Explodes the entity.</summary>
    public void Explode() {
        // Stops both the scheduled path and direct callers from starting a second blast.
        if (exploded) {
            return;
        }
        exploded = true;
        StartCoroutine(ExplodeObject());
    }

    /// <summary>Plays a random explosion sound.</summary>
    private void PlayRandomExplosionSound() {
        var sounds = new[] {
            Audio.EXPLOSION_1,
            Audio.EXPLOSION_2,
            Audio.EXPLOSION_3,
            Audio.EXPLOSION_4,
            Audio.EXPLOSION_5
        };
        // Random.value can return exactly 1, which would give index 5; the clamp maps that case to
        // the last sound.
        var index = (int) (Random.value * sounds.Length);
        if (index == sounds.Length) {
            index = sounds.Length - 1;
        }
        SoundManager.PlayOnce(sounds[index]);
    }

    /// <summary>Explodes the entity with an effects.</summary>
    private IEnumerator ExplodeObject() {
        PlayRandomExplosionSound();
        yield return new WaitForSeconds(SoundManager.AudioDelay);
        if (explosion != null) {
            var positionX = transform.position.x;
            var positionY = transform.position.y;
            var explosionScale = Objects.Explosion.BaseScale;
            var scaleX = Random.value > 0.5f ? explosionScale : -explosionScale;
            // The scale is set on the assigned object before Instantiate, so the copy inherits the
            // random horizontal flip.
            explosion.transform.localScale = new Vector2(scaleX, explosionScale);
            var newExplosion = Instantiate(explosion, 
                new Vector2(positionX + 0.55f, positionY), 
                Quaternion.identity);
            var explosionObj = newExplosion.GetComponent<Explosion>();
            // These fields are set before the new Explosion's Start runs, and Start reads
            // doubleSize and earthquakeValue.
            explosionObj.affectPlayer = explosionAffectsPlayer;
            explosionObj.affectBoxes = explosionAffectsBoxes;
            explosionObj.doubleSize = explosionDoubleSize;
            if (earthquakeValue > 0) {
                explosionObj.earthquakeValue = earthquakeValue;
            }
        }
        if (dynamiteBox) {
            Statistics.AddExplodedBox();
        }
        // Runs whether or not an explosion was spawned, so Explode on an entity without one still
        // plays the sound and removes it.
        Destroy(gameObject);
    }
}
