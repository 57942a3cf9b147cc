using UnityEngine;

/// <summary>
/// A power button that can be pressed, but returns to its
/// upper position shortly after the player leaves it.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(ElectricSource))]
public class SpringPowerButton : MonoBehaviour {
    public Sprite sprite0;
    public Sprite sprite1;
    public Sprite sprite2;
    public Sprite sprite3;
    private SpriteRenderer spriteRenderer;
    private ElectricSource electricSource;
    private float targetPressure;
    private float pressure = 0f;

    /// <summary>Initializes component references.</summary>
    private void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        electricSource = GetComponent<ElectricSource>();
    }

    /// <summary>Updates the pressure and power state every frame.</summary>
    private void Update() {
        // Pressure moves toward the target at 6 per second, so a full press or release takes about
        // 0.17 seconds.
        pressure += 6 * Time.deltaTime * (targetPressure > pressure ? 1 : -1);
        // Clamping keeps pressure within 0 to 1 and stops it from drifting past the sprite
        // thresholds.
        pressure = Mathf.Clamp01(pressure);

        // Power needs more than 0.75 pressure, the same threshold that shows the fully pressed
        // sprite.
        electricSource.SetPowerOn(pressure > 0.75f);
        if (pressure > 0.75f) {
            spriteRenderer.sprite = sprite3;
        } else if (pressure > 0.5f) {
            spriteRenderer.sprite = sprite2;
        } else if (pressure > 0.25f) {
            spriteRenderer.sprite = sprite1;
        } else {
            spriteRenderer.sprite = sprite0;
        }
    }

    /// <summary>Checks whether the power is on.</summary>
    /// <returns>true, if the button is pressed, false otherwise</returns>
    public bool IsPowerOn() {
        return electricSource.IsPowerOn();
    }

    /// <summary>Handles collider enter events.</summary>
    /// <param name="collision">the collider the player has stepped on</param>
    public void OnTriggerEnter2D(Collider2D collision) {
        // Only the player's collider object, matched by name, presses the button; other bodies are
        // ignored.
        if (collision.gameObject.name == Objects.Player.Collider) {
            targetPressure = 1;
            SoundManager.PlayOnce(Audio.SPRING_BUTTON);
        }
    }


    /// <summary>Handles collider exit events.</summary>
    /// <param name="collision">the collider the player has stepped away from</param>
    public void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.name == Objects.Player.Collider) {
            // Leaving sets the target to zero, so the button springs back and power cuts out once
            // pressure drops to 0.75 or below.
            targetPressure = 0;
        }
    }
}
