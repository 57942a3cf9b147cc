using System.Collections;
using UnityEngine;

/// <summary>
/// Controls the fallen parts of a destroyed box and 
/// controls the timer to hide the parts.
/// </summary>
public class BoxParts : MonoBehaviour {
    /// <summary>The time during witch the parts are visible to the player.</summary>
    public const float keepTime = 5;
    
    /// <summary>The time to fade the parts.</summary>
    public const float fadeTime = 1.5f;

    /// <summary>The flag that indicates that the box is about to be destroyed.</summary>
    private bool smashing = false;

    /// <summary>The gravity value for the fallen box parts.</summary>
    private readonly float gravity = 1.5f;
    /// <summary>
    /// Below 20 fps, which is a frame longer than 0.05 seconds, half of the parts are removed.
    /// </summary>
    private readonly int fpsLowerBound = 20;
    // Used to reduce boxes' detalization if the FPS falls
    private bool canReduceDetalization = true;
    
    // Initializes the component.
    public void Start() {
        AddPhysics();
    }

    /// <summary>Removes every other part if the FPS falls
    /// below the specified threshold.</summary>
    private IEnumerator AdjustDetalization() {
        while (true) {
            var deltaTime = Time.deltaTime;
            // When app is paused, deltaTime = 0
            if (deltaTime > 0) {
                // For example, a deltaTime of 0.06 gives 16 fps, which triggers the reduction.
                var currentFps = (int)(1 / deltaTime);
                if (canReduceDetalization && (currentFps < fpsLowerBound)) {
                    // The flag is cleared first, so the parts are halved only once per box.
                    canReduceDetalization = false;
                    // The child count is cached; Destroy takes effect at the end of the frame, so
                    // the indices stay valid during the loop.
                    for (int childCount = transform.childCount, j = 0; j < childCount; j++) {
                        if (j % 2 == 0) {
                            var child = transform.GetChild(j).gameObject;
                            Destroy(child);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.15f);
        }
    }
    
    /// <summary>Initializes the physics part of the box parts.</summary>
    private void AddPhysics() {
        for (int childCount = transform.childCount, j = 0; j < childCount; j++) {
            var child = transform.GetChild(j).gameObject;
            // Mimic alpha ordering by using the negative child index.
            ConvertToRigidbody(child, -j);
            // Parts stay inactive until AddForce, so they do not fall or collide before the box
            // breaks.
            child.SetActive(false);
        }
    }
    
    /// <summary>Checks if all the parts are removed and the box object should be destroyed.</summary>
    private IEnumerator CheckToDestroy() {
        // This polls once a second and destroys the box after all of its parts are gone.
        while (gameObject) {
            if (transform.childCount > 0) {
                yield return new WaitForSeconds(1f);
            } else {
                break;
            }
        }
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>Makes the child pieces fade and disappear.</summary>
    private IEnumerator FadeChildren() {
        yield return new WaitForSeconds(keepTime);
        var startTime = Time.time;
        while (true) {
            // Alpha falls from 1 to 0 over 1.5 seconds, after the 5-second keep time.
            var alpha = 1 - ((Time.time - startTime) / fadeTime);
            if (alpha < 0) {
                alpha = 0;
                break;
            }
            for (int i = 0; i < transform.childCount; i++) {
                var childRenderer = transform.GetChild(i).gameObject
                    .GetComponent<SpriteRenderer>();
                childRenderer.color = new Color(1f, 1f, 1f, alpha);
            }
            yield return null;
        }
        for (int i = 0; i < transform.childCount; i++) {
            var child = transform.GetChild(i).gameObject;
            Destroy(child);
        }
        yield return null;
    }

    /// <summary>Equips the child part game object with additional components.</summary>
    /// <param name="child">the child object to equip with rigidbody, collider and layer</param>
    /// <param name="sortingOrder">the sorting order value, effectively an alpha index</param>
    private void ConvertToRigidbody(GameObject child, int sortingOrder) {
        var childRenderer = child.GetComponent<SpriteRenderer>();
        var childCollider = child.AddComponent<BoxCollider2D>();
        var childRigidbody = child.AddComponent<Rigidbody2D>();
        child.layer = LayerMask.NameToLayer("Mob");  
        childRenderer.sortingOrder = sortingOrder;
        childRigidbody.mass = CalculateMass(childRenderer);
        childRigidbody.gravityScale = gravity;
    }

    /// <summary>Calculates the mass for the child part.</summary>
    /// <param name="spriteRenderer">the sprite renderer of the child part</param>
    /// <returns>the mass value for the rigidbody</returns>
    private float CalculateMass(SpriteRenderer spriteRenderer) {
        var square = spriteRenderer.bounds.size.x * spriteRenderer.bounds.size.y;
        // Mass grows with area to the power 0.35, so a 1-unit part weighs about 0.33 and a 4-unit
        // part about 0.54.
        return Mathf.Pow(square, 0.35f) / 3;
    }

    /// <summary>Applies force to the part centers and crumbles the object.</summary>
    /// <param name="origin">the origin where the force comes from</param>
    /// <param name="force">the magnitude of the force</param>
    public void AddForce(Vector2 origin, float force) {
        // The smashing flag makes repeat hits do nothing, so the coroutines and the forces start
        // only once.
        if (!smashing) {
            smashing = true;
            origin = new Vector2(origin.x, origin.y);
            StartCoroutine(FadeChildren());
            StartCoroutine(CheckToDestroy());
            StartCoroutine(AdjustDetalization());
            for (int i = 0; i < transform.childCount; i++) {
                var child = transform.GetChild(i).gameObject;
                var childRigidBody = child.GetComponent<Rigidbody2D>();
                var position = child.transform.position;

                var distance = Vector2.Distance(origin, child.transform.position);
                // The force shrinks with distance from the origin; a part at distance zero would
                // divide by zero.
                var forceVector = new Vector2(position.x - origin.x, position.y - origin.y)
                    .normalized * force / distance;

                child.SetActive(true);
                childRigidBody.AddForce(forceVector);
                // Each part gets a random spin between -900 and 900 degrees per second.
                childRigidBody.angularVelocity = (Random.value * 720 - 360) * 2.5f;
            }
        }
    }
}
