using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flickers an image like a live wire by changing its grey level every 0.05 s.
/// </summary>
[RequireComponent (typeof (Image))]
public class UIWire : MonoBehaviour
{
    private Image image;

    /** An property for fading efect */
    private float prevBlinkTimestamp;
    private float brightness;

    // Use this for initialization
    void Start ()
    {
        image = GetComponent<Image>();
        brightness = 0.8f;
    }

    // Update is called once per frame
    void Update ()
    {
        // Recalculate brightness every 0.05 sec
        if (Time.time - prevBlinkTimestamp > 0.05f)
        {
            prevBlinkTimestamp = Time.time;
            // Brightness picks a random value between 0.8 and 1.0; alpha stays fixed at 0.75.
            brightness = 0.8f + Random.value * 0.2f;
        }

        image.color = new Color(brightness, brightness, brightness, 0.75f);
    }
}
