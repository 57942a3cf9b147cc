using UnityEngine;

/// <summary>
/// A power-carrying wire that animate itself depending on power being supplied.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Wire : MonoBehaviour
{
    // Sprites that must be assigned from the outside for each wire object 
    public Sprite powerOffStateSprite;
    public Sprite powerOnStateSprite;

    // The wire from which the power is received
    // Leave null to have constant power on
    public Wire source;

    // The renderer used to animate the wire
    private SpriteRenderer spriteRenderer;

    // Whether the wire is getting power at the moment
    private bool hasPower = false;

    /// <summary>
    /// Brightness is passed down the chain from each wire's source.
    /// </summary>
    private float brightness;

    /// <summary>Initializes component references.</summary>
    public void Start() {
        // Both sprites are required because either one may be shown as the power state changes.
        if (!powerOffStateSprite || !powerOnStateSprite) {
            throw new System.Exception("Assign power state sprites");
        }
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Brightness starts at 1, so a wire with no source keeps full brightness.
        UpdatePowerStateSprite(1);
    }

    /// <summary>Checks whether the wire is receives power.</summary>
    public bool HasPower() {
        return hasPower;
    }

    /// <summary>Updates the power state sprites, which reflect the electricity
    /// provision.</summary>
    /// <param name="brightness">the brightness setting for the corresponding sprites</param>
    private void UpdatePowerStateSprite(float brightness) {
        this.brightness = brightness;
        spriteRenderer.sprite = hasPower ? powerOnStateSprite : powerOffStateSprite;
        if (hasPower) {
            // The tint is changed only while powered, so an unpowered wire keeps the last tint it
            // had.
            spriteRenderer.color = new Color(brightness, brightness, brightness);
        }
    }

    public float GetBrightness() {
        return brightness;
    }

    /// <summary>Updates the current state. Applies the state update immediately.</summary>
    /// <param name="power">true, if the wire has power on; false otherwise</param>
    public void SetHasPower(bool power, float brightness) {
        hasPower = power;
        UpdatePowerStateSprite(brightness);
    }

    /// <summary>Updates the wire state every frame.</summary>
    public void Update() {
        // A wire copies its source each frame, so power moves down a chain of wires with up to one
        // frame of lag per link.
        if (source) {
            SetHasPower(source.HasPower(), source.brightness);
        }
    }
}
