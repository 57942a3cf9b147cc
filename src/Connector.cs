/*
 * Relays power from wireIn to wireOut only while toggled on, and the toggle flips each time a
 * LollyBig arm-hurt object enters the trigger. Every frame, Update copies the input's power and
 * brightness to the output (or forces the output off) and animates two green bulbs. Each toggle
 * also starts a coroutine that moves the button down or back up.
 */
using System.Collections;
using UnityEngine;

public class Connector : MonoBehaviour
{
    public Wire wireIn;
    public Wire wireOut;

    private readonly string buttonName = "Button";
    private readonly string greenBulbLeftName = "Green Bulb Left";
    private readonly string greenBulbRightName = "Green Bulb Right";
    /// <summary>
    /// Local Y positions. Pressed is the lowest, bottom is the rest position while connected, and
    /// top is the rest position while disconnected.
    /// </summary>
    private readonly float buttonTopY = 1.1f;
    private readonly float buttonBottomY = 0.857f;
    private readonly float buttonPressedY = 0.766f;
    private readonly float lollyPressDuration = 2.371f;
    private readonly float buttonModeUpDuration = 0.15f;
    private readonly float blinkPeriod = 0.5f;

    private GameObject button;
    private GameObject greenBulbLeft;
    private GameObject greenBulbRight;

    private bool connected;

    private void Start()
    {
        // Both wires are required because Update dereferences them every frame.
        if (wireIn == null || wireOut == null)
        {
            throw new System.Exception("Assign wires!");
        }
        button = transform.Find(buttonName).gameObject;
        greenBulbLeft = transform.Find(greenBulbLeftName).gameObject;
        greenBulbRight = transform.Find(greenBulbRightName).gameObject;
    }

    private void Update()
    {
        if (connected)
        {
            // Written every frame, so wireOut follows wireIn's flicker and drops at once on
            // disconnect.
            wireOut.SetHasPower(wireIn.HasPower(), wireIn.GetBrightness());
        }
        else
        {
            wireOut.SetHasPower(false, 0.0f);
        }
        BlinkBulbs();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == Objects.LollyBig.LeftArmHurt ||
            collision.gameObject.name == Objects.LollyBig.RightArmHurt)
        {
            // Every entry toggles, so two entries in a row connect and then disconnect.
            connected = !connected;
            if (connected)
            {
                StartCoroutine(ButtonDown());
            }
            else
            {
                StartCoroutine(ButtonUp());
            }
        }
    }

    private void BlinkBulbs()
    {
        // With blinkPeriod 0.5, the left bulb lights for the second 0.25 s of each cycle and the
        // right bulb for the first, so they alternate. Both are off when disconnected.
        greenBulbLeft.SetActive(connected ? Time.time % blinkPeriod > blinkPeriod / 2 : false);
        greenBulbRight.SetActive(connected ? Time.time % blinkPeriod <= blinkPeriod / 2 : false);
    }

    private IEnumerator ButtonDown()
    {
        var buttonX = button.transform.localPosition.x;
        button.transform.localPosition = new Vector2(buttonX, buttonPressedY);
        SoundManager.PlayOnce(Audio.CONNECTOR_BEEP);
        // Holds the button pressed for lollyPressDuration, then rests it at buttonBottomY, which
        // sits below the top position used when disconnected.
        yield return new WaitForSeconds(lollyPressDuration);
        button.transform.localPosition = new Vector2(buttonX, buttonBottomY);
    }

    private IEnumerator ButtonUp()
    {
        var buttonX = button.transform.localPosition.x;
        button.transform.localPosition = new Vector2(buttonX, buttonPressedY);
        yield return new WaitForSeconds(lollyPressDuration);
        var startTime = Time.time;
        // Interpolates from the pressed Y to the top Y over buttonModeUpDuration. The assignment
        // after the loop pins the exact top, since the last frame's ratio may overshoot or fall
        // short of 1.
        while (Time.time - startTime <= buttonModeUpDuration)
        {
            var buttonY = buttonPressedY + (buttonTopY - buttonPressedY) * (Time.time - startTime) / buttonModeUpDuration;
            button.transform.localPosition = new Vector2(buttonX, buttonY);
            yield return null;
        }
        button.transform.localPosition = new Vector2(buttonX, buttonTopY);
    }
}
