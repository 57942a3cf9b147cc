/*
 * Opens a two-part gate once power arrives, from either a Wire or a TouchablePowerButton (Start
 * requires exactly one). Nothing here ever closes it again. Update polls power, which latches
 * opened, then slides the top gate up and the bottom gate down until each has moved by its own
 * sprite height. It then disables both colliders and swaps the opening sound for a stop sound.
 */
using UnityEngine;

public class ElectricDoor : MonoBehaviour
{
    public Wire wire;
    public TouchablePowerButton button;

    private readonly string gateTop = "Gate Top";
    private readonly string gateBottom = "Gate Bottom";
    private readonly float gatesMoveSpeed = 1.5f;

    private SpriteRenderer gateTopRenderer;
    private SpriteRenderer gateBottomRenderer;
    private float gateTopStartY;
    private float gateBottomStartY;
    private float gateTopEndY;
    private float gateBottomEndY;
    private bool opened;
    private bool complete;

    private void Start()
    {
        if ((!wire && !button) || (wire && button))
        {
            throw new System.Exception("Assign either wire or button");
        }
        gateTopRenderer = transform.Find(gateTop).GetComponent<SpriteRenderer>();
        gateBottomRenderer = transform.Find(gateBottom).GetComponent<SpriteRenderer>();
        // End positions are one sprite height away in world space. For example, a 2-unit tall gate
        // moving at 1.5 units per second takes about 1.33 s to open.
        gateTopStartY = gateTopRenderer.transform.position.y;
        gateTopEndY = gateTopStartY + gateTopRenderer.bounds.size.y;
        gateBottomStartY = gateBottomRenderer.transform.position.y;
        gateBottomEndY = gateBottomStartY - gateBottomRenderer.bounds.size.y;
    }

    private void Update()
    {
        CheckPower();
        UpdateGates();
    }

    private void CheckPower()
    {
        if ((wire && wire.HasPower()) || (button && button.isPressed))
        {
            OpenDoor();
        }
    }

    private void UpdateGates()
    {
        // complete stops all further movement once both gates have arrived.
        if (opened && !complete)
        {
            var tPosition = gateTopRenderer.transform.position;
            var bPosition = gateBottomRenderer.transform.position;
            var move = gatesMoveSpeed * Time.deltaTime;
            var tY = tPosition.y + move;
            var bY = bPosition.y - move;
            var tComplete = false;
            var bComplete = false;
            // Each gate is clamped at its own end. The gates can finish on different frames, and
            // the door completes only when both are done.
            if (tY > gateTopEndY)
            {
                tY = gateTopEndY;
                tComplete = true;
            }
            if (bY < gateBottomEndY)
            {
                bY = gateBottomEndY;
                bComplete = true;
            }
            if (tComplete && bComplete)
            {
                complete = true;
                SoundManager.StopSound(Audio.METAL_DOOR_OPENING);
                SoundManager.PlayOnce(Audio.METAL_DOOR_STOP);
                var tCollider = gateTopRenderer.gameObject.GetComponent<BoxCollider2D>();
                var bCollider = gateBottomRenderer.gameObject.GetComponent<BoxCollider2D>();
                // With the colliders off, the open gates no longer block anything.
                tCollider.enabled = false;
                bCollider.enabled = false;
            }
            gateTopRenderer.transform.position = new Vector2(tPosition.x, tY);
            gateBottomRenderer.transform.position = new Vector2(bPosition.x, bY);
        }
    }

    private void OpenDoor()
    {
        // The opening sound plays only on the first powered frame; later calls just keep opened
        // true.
        if (!opened)
        {
            SoundManager.PlayOnce(Audio.METAL_DOOR_OPENING);
        }
        opened = true;
    }
}
