/*
 * Drives every Wire found under this object at Start. Each frame it sends the on/off state set
 * through SetPowerOn together with a flickering brightness.
 */
using UnityEngine;

public class ElectricSource : MonoBehaviour
{
    private bool isPowerOn;
    private Wire[] wiresInGroup;
    private float prevBlinkTimestamp;
    private float brightness;

    public void Start()
    {
        wiresInGroup = GetComponentsInChildren<Wire>();
        brightness = 1.0f;
    }

    public void Update()
    {
        // Picks a new brightness between 0.8 and 1.0 at most every 0.05 s and reuses it between
        // changes.
        if (Time.time - prevBlinkTimestamp > 0.05f)
        {
            prevBlinkTimestamp = Time.time;
            brightness = 0.8f + Random.value * 0.2f;
        }
        foreach (var wire in wiresInGroup)
        {
            wire.SetHasPower(isPowerOn, brightness);
        }
    }

    public void SetPowerOn(bool powerOn)
    {
        isPowerOn = powerOn;
    }

    public bool IsPowerOn()
    {
        return isPowerOn;
    }
}
