using UnityEngine;

/// <summary>
/// A metal door that opens when the player brings a key of the matching color to its panel.
/// </summary>
public class MetalDoor : MonoBehaviour {
    /// <summary>
    /// Inspector-set key color; it picks both the key that gets consumed and the tint of the panel
    /// signs.
    /// </summary>
    public DoorKeyColor color;
    
    /// <summary>The body part.</summary>
    private SpriteRenderer gateTopRenderer;
    
    /// <summary>The support part.</summary>
    private SpriteRenderer gateBottomRenderer;
    
    /// <summary>The sign with a key icon.</summary>
    private SpriteRenderer keySignRenderer;
    
    /// <summary>The sign with a checkmark icon.</summary>
    private SpriteRenderer okSignRenderer;
    /// <summary>
    /// Trigger on the "Panel" child; the door only opens while the player stands in it and holds a
    /// matching key.
    /// </summary>
    private TriggerCheck panelTriggerCheck;
    /// <summary>
    /// Start and end heights are world Y values captured once in Start, so the door should not be
    /// moved after it starts.
    /// </summary>
    private float gateTopStartY;
    private float gateBottomStartY;
    private float gateTopEndY;
    private float gateBottomEndY;
    private bool opened = false;
    private bool complete = false;

    /// <summary>Aliases for the child objects.</summary>
    private readonly string gateTop = "Gate Top";
    private readonly string gateBottom = "Gate Bottom";
    private readonly string keySign = "Key Sign";
    private readonly string okSign = "Ok Sign";
    private readonly string panel = "Panel";

    /// <summary>The duration of one full blink cycle of the key sign.</summary>
    private readonly float blinkPeriod = 1f;

    /// <summary>The moving speed of the door gate.</summary>
    private readonly float gatesMoveSpeed = 1.5f;

    /// <summary>Initializes component references.</summary>
    private void Start() {
        // Find the gates first.
        gateTopRenderer = transform.Find(gateTop).GetComponent<SpriteRenderer>();
        gateBottomRenderer = transform.Find(gateBottom).GetComponent<SpriteRenderer>();
        
        // Find the panel signs.
        keySignRenderer = transform.Find(keySign).GetComponent<SpriteRenderer>();
        okSignRenderer = transform.Find(okSign).GetComponent<SpriteRenderer>();
        
        // Find the panel's trigger check.
        panelTriggerCheck = transform.Find(panel).GetComponent<TriggerCheck>();

        // Save the initial positions of the gate. 
        gateTopStartY = gateTopRenderer.transform.position.y;
        // The top gate rises by its own rendered height, e.g. a 2-unit tall gate at Y 3 stops at Y
        // 5.
        gateTopEndY = gateTopStartY + gateTopRenderer.bounds.size.y;
        gateBottomStartY = gateBottomRenderer.transform.position.y;
        // The bottom gate sinks by its own height, so the two halves split apart and leave the
        // doorway clear.
        gateBottomEndY = gateBottomStartY - gateBottomRenderer.bounds.size.y;
        
        // Tint the signs with the door key color.
        keySignRenderer.color = GetColorForKey(color);
        // Both signs share one tint so the panel always shows the color of the key it needs.
        okSignRenderer.color = GetColorForKey(color);
    }

    /// <summary>Retrieves the color for the given key color.</summary>
    /// <param name="keyColor">the color of the key</param>
    /// <returns>the color instance for the key color</returns>
    private Color GetColorForKey(DoorKeyColor keyColor) {
        switch (keyColor) {
          case DoorKeyColor.PINK: return new Color(1, 0, 0.88f);
          case DoorKeyColor.GREEN: return new Color(0, 1, 0);
          case DoorKeyColor.YELLOW: return new Color(1, 1, 0);
        }
        // Reached only if a new DoorKeyColor value is added without a matching case here.
        throw new System.Exception("Unknown key color: " + keyColor);
    }


    /// <summary>Updates the component state every frame.</summary>
    private void Update() {
        // The panel runs first, so a door opened this frame starts moving its gates in the same
        // frame.
        UpdatePanel();
        UpdateGates();
    }

    /// <summary>Updates the door panel state.</summary>
    private void UpdatePanel() {
        if (opened) {
            // If the door's been opened, show the check-mark sign and hide
            // the key sign entirely.
            keySignRenderer.enabled = false;
            okSignRenderer.enabled = true;
        } else {
            // Otherwise, blink the key sign and hide the all-clear sign.
            keySignRenderer.enabled = (Time.time % blinkPeriod) > (blinkPeriod / 2);
            okSignRenderer.enabled = false;

            // Try to open the door, if the panel's been triggered.
            var hasKey = GameManager.GetDoorKeyManager().HasKeyColor(color);
            // The key is checked and consumed only while not yet opened, so each door takes at
            // most one key.
            if (panelTriggerCheck.IsTriggeredByPlayer() && hasKey) {
                GameManager.GetDoorKeyManager().ConsumeKey(color);
                OpenDoor();
            }
        }
    }

    /// <summary>Updates the gate state.</summary>
    private void UpdateGates() {
        // Once complete is set the gates are never touched again, even though opened stays true.
        if (opened && !complete) {
            var gateTopCoords = gateTopRenderer.transform.position;
            var gateBottomCoords = gateBottomRenderer.transform.position;
            // At 1.5 units per second and 60 fps each gate moves about 0.025 units per frame.
            var step = gatesMoveSpeed * Time.deltaTime;
            var newGateTopY = gateTopCoords.y + step;
            var newGateBottomY = gateBottomCoords.y - step;
            var topGateReachedDestination = false;
            var bottomGateReachedDestination = false;
            // Each gate is clamped to its end so it never overshoots; the two may arrive on
            // different frames.
            if (newGateTopY > gateTopEndY) {
                newGateTopY = gateTopEndY;
                topGateReachedDestination = true;
            }
            if (newGateBottomY < gateBottomEndY) {
                newGateBottomY = gateBottomEndY;
                bottomGateReachedDestination = true;
            }
            // The stop sound and collider removal wait for both halves, so the passage stays
            // blocked until the door is fully open.
            if (topGateReachedDestination && bottomGateReachedDestination) {
                SoundManager.StopSound(Audio.METAL_DOOR_OPENING);
                SoundManager.PlayOnce(Audio.METAL_DOOR_STOP);
                complete = true;
                var gateTopCollider = 
                    gateTopRenderer.gameObject.GetComponent<BoxCollider2D>();
                var gateBottomCollider = 
                    gateBottomRenderer.gameObject.GetComponent<BoxCollider2D>();
                gateTopCollider.enabled = false;
                gateBottomCollider.enabled = false;
            }
            gateTopRenderer.transform
                .position = new Vector2(gateTopCoords.x, newGateTopY);
            gateBottomRenderer.transform
                .position = new Vector2(gateBottomCoords.x, newGateBottomY);
        }
    }

    /// <summary>Opens the door.</summary>
    private void OpenDoor() {
        opened = true;
        SoundManager.PlayOnce(Audio.PLAYER_KEY_APPLY);
        // A little delay before the gate sound starts.
        SoundManager.PlayOnceDelayed(Audio.METAL_DOOR_OPENING, 0.25f);
    }
}
