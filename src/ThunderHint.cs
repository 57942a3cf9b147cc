/*
 * Shows the collected-items count and drives a popup hint that scales and fades in and out.
 * HintState keeps the appear and disappear animations from overlapping, because ToggleHint starts
 * one only when IDLE. After appearing, the hint hides itself 14 seconds later through Update. A
 * flag stored in Settings makes the hint open by itself three seconds after Start, while that flag
 * is still unset or true.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ThunderHint : MonoBehaviour
{
    private readonly float ScaleSpeed = 5;
    private readonly float HintShowTimeout = 14;
    private readonly float FirstTimeUsageHintAppearDelay = 3;

    private readonly String ValueTextName = "Value";
    private readonly String HintName = "Hint";
    private readonly String TextName = "Text";

    private readonly String KeyFirstTimeUsageHint = "first_time_usage_hint";

    private Image hint;
    private Text text;

    private HintState state = HintState.IDLE;

    private bool autoHideFlag;
    private float appearTime;

    // Use this for initialization
    void Start()
    {
        // Draw collected items count
        int count = Statistics.GetCollectedItems();
        Text textValue = transform.Find(ValueTextName).GetComponent<Text>();
        textValue.text = count.ToString();

        // Init hint
        hint = transform.Find(HintName).GetComponent<Image>();
        text = hint.transform.Find(TextName).GetComponent<Text>();
        // The hint starts hidden at zero scale and alpha, so HintAppear grows it from nothing.
        hint.gameObject.SetActive(false);
        SetHintValue(0);

        // Show hint at first usage
        StartCoroutine(FirstTimeUsageHint());
    }

    private IEnumerator FirstTimeUsageHint() {
        yield return new WaitForSeconds(FirstTimeUsageHintAppearDelay);

        Settings settings = new Settings();
        bool showFirstTimeUsageHint = settings.ReadBool(KeyFirstTimeUsageHint, true);
        // The flag is cleared before the checks, so the automatic hint is offered on one start
        // only, even if it is then skipped because the hint is already open or animating.
        settings.WriteBool(KeyFirstTimeUsageHint, false);

        if (showFirstTimeUsageHint && !hint.gameObject.activeSelf && state == HintState.IDLE) {
            StartCoroutine(HintAppear());
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Set only when HintAppear finishes; HintDisappear clears it, so a hide started by the
        // user cancels the timed one.
        if (autoHideFlag && Time.time - appearTime > HintShowTimeout)
        {
            autoHideFlag = false;
            StartCoroutine(HintDisappear());
        }
    }

    private void SetHintValue(float value)
    {
        hint.transform.localScale = new Vector2(value, value);
        // The background reaches only half alpha at full size, while the text becomes fully
        // opaque.
        hint.color = new Color(1, 0, 0.7f, value / 2);
        text.color = new Color(1, 1, 1, value);
    }

    public void ToggleHint()
    {
        if (state == HintState.IDLE)
        {
            StartCoroutine(hint.gameObject.activeSelf ? HintDisappear() : HintAppear());
        }
    }

    private IEnumerator HintAppear()
    {
        float value = 0;

        state = HintState.SCALING;
        hint.gameObject.SetActive(true);
        while (value < 1)
        {
            // At ScaleSpeed 5 the loop lasts about 0.2 s; the fourth root eases out, e.g. input
            // 0.0625 gives 0.5.
            SetHintValue(Mathf.Pow(value, 0.25f));
            value += Time.deltaTime * ScaleSpeed;

            yield return null;
        }

        // Activate hint auto-disappear
        state = HintState.IDLE;
        autoHideFlag = true;
        appearTime = Time.time;
        SetHintValue(1);
    }

    private IEnumerator HintDisappear()
    {
        float value = 1;

        autoHideFlag = false;
        state = HintState.SCALING;
        hint.gameObject.SetActive(true);
        while (value > 0)
        {
            SetHintValue(value);
            value -= Time.deltaTime * ScaleSpeed;

            yield return null;
        }

        state = HintState.IDLE;
        SetHintValue(0);
        hint.gameObject.SetActive(false);
    }

    private enum HintState
    {
        SCALING, IDLE
    }
}
