using UnityEngine;

/// <summary>
/// A touchable power button that can toggle the electric state
/// of the game objects that refer to its power source.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(ElectricSource))]
public class TouchablePowerButton : MonoBehaviour {
    public Sprite statePowerOffSprite;
    public Sprite statePowerOnSprite;
    public bool isPressed = false;
    private SpriteRenderer spriteRenderer;
    private ElectricSource electricSource;
    private readonly float electricSoundInterval = 3f;
    /// <summary>
    /// Starting at float.MinValue lets the very first press play the power-on sound.
    /// </summary>
    private float lastElectricSoundTime = float.MinValue;

    /// <summary>Initializes component references.</summary>
    void Start() {
        // Fails early when a sprite is unassigned, rather than leaving the button drawn with no
        // sprite.
        if (!statePowerOnSprite || !statePowerOffSprite) {
            throw new System.Exception("Assign power state sprites");
        }
        spriteRenderer = GetComponent<SpriteRenderer>();
        electricSource = GetComponent<ElectricSource>();
        // Applies the inspector's isPressed value at startup so the sprite and power state match
        // from the first frame.
        UpdateStateSprite();
    }

    /// <summary>Updates the power sprite and electric source state. To be called
    /// when the power state changes.</summary>
    private void UpdateStateSprite() {
        spriteRenderer.sprite = isPressed ? statePowerOnSprite
            : statePowerOffSprite;
        electricSource.SetPowerOn(isPressed);
    }

    /// <summary>Handles collider enter events.</summary>
    /// <param name="collision">the collider the button has been pressed</param>
    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject && collision.gameObject.name == Objects.Player.Collider) {
            // Each entry by the player toggles the state, so stepping on the button again turns it
            // off.
            isPressed = !isPressed;
            UpdateStateSprite();
            SoundManager.PlayOnce(Audio.POWER_BUTTON);
            // The power-on sound repeats at most once every 3 seconds, however fast the button is
            // toggled.
            if (isPressed && (Time.time - lastElectricSoundTime > electricSoundInterval)) {
                lastElectricSoundTime = Time.time;
                SoundManager.PlayOnce(Audio.ELECTRICITY_POWER_ON);
            }
            if (!isPressed) {
                SoundManager.StopSound(Audio.ELECTRICITY_POWER_ON);
            }
        }
    }
}
