/*
 * Pulses this UI element's scale between 0.95 and 1.05 every frame, one cycle about every 0.9
 * seconds.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Bounce : MonoBehaviour
{
    private RectTransform rect;

    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    void Update()
    {
        float target = 1 + Mathf.Sin(Time.time * 7.0f) * 0.05f;
        rect.localScale = new Vector2(target, target);
    }
}
