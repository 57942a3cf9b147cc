/*
 * A world selection cell: Awake finds the child button, image, name text, click overlay and
 * payment lock by name, and wires the button so that each click flashes the overlay briefly and
 * then calls the listener given to SetClickListener. SetNeedToPay shows or hides the lock and
 * starts or stops a coroutine that pulses the lock overlay's transparency. The setters use fields
 * filled in Awake, so they work only after Awake has run, as it does during Instantiate of an
 * active object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/**
 * Selection item on World Screen.
 */
public class WorldItem : MonoBehaviour {
    private Button button;
    private Image image;
    private Text text;
    private GameObject overlay;
    private GameObject paymentLock;
    private Image lockOverlay;
    private UnityAction clickListener;

    private bool needToPay = false;
    /// <summary>
    /// 50 milliseconds, the time the click overlay stays visible.
    /// </summary>
    private readonly float clickOverlayDuration = 50f / 1000f;
    private Coroutine blinkingCoroutine;
    /// <summary>
    /// The lock overlay alpha pulses between 0.38 and 0.76.
    /// </summary>
    private readonly float minLockOverlayAlpha = 38f / 100f;
    private readonly float maxLockOverlayAlpha = 76f / 100f;

    private readonly string buttonyName = "Button";
    private readonly string imageName = "Image";
    private readonly string textName = "Name";
    private readonly string overlayName = "Overlay";
    private readonly string lockName = "Lock";
    /// <summary>
    /// Same text as overlayName, but it is searched under the lock object, so it finds a different
    /// child from the click overlay.
    /// </summary>
    private readonly string lockOverlayName = "Overlay";


    private void Awake() {
        button = transform.Find(buttonyName).GetComponent<Button>();

        image = button.transform.Find(imageName).GetComponent<Image>();

        text = transform.Find(textName).GetComponent<Text>();

        overlay = button.transform.Find(overlayName).gameObject;

        paymentLock = button.transform.Find(lockName).gameObject;

        lockOverlay = paymentLock.transform.Find(lockOverlayName).GetComponent<Image>();

        // The listener is added once here and reads clickListener only at click time, so
        // SetClickListener may be called at any point after Awake.
        button.onClick.AddListener(() => OnClick());
    }

    private void OnClick() {
        // Each click starts its own coroutine, so several quick clicks can each invoke the
        // listener.
        StartCoroutine(SelectWorldItem());
    }

    private IEnumerator SelectWorldItem() {
        overlay.SetActive(true);
        yield return new WaitForSeconds(clickOverlayDuration);
        overlay.SetActive(false);

        // With no listener set, a click only flashes the overlay.
        clickListener?.Invoke();
    }

    private IEnumerator BlinkLockOverlay() {
        // With alpha limits 0.38 and 0.76, amp is 0.19 and mid is 0.57, so mid plus or minus amp
        // spans exactly that range.
        var amp = (maxLockOverlayAlpha - minLockOverlayAlpha) / 2;
        var mid = (minLockOverlayAlpha + maxLockOverlayAlpha) / 2;

        while (gameObject) {
            // Sin of twice the time repeats every pi seconds, about 3.14.
            var alpha = mid + Mathf.Sin(Time.time * 2) * amp;
            // Black overlay; only its alpha changes.
            lockOverlay.color = new Color(0, 0, 0, alpha);
            yield return null;
        }
    }

    public void SetClickListener(UnityAction action) {
        clickListener = action;
    }

    public void SetName(string name) {
        text.text = name;
    }

    public void SetSprite(Sprite sprite) {
        image.sprite = sprite;
    }

    public void SetNeedToPay(bool needToPay) {
        this.needToPay = needToPay;
        if (needToPay) {
            paymentLock.SetActive(true);
            // The handle is kept so the pulse can be stopped once payment is no longer needed.
            blinkingCoroutine = StartCoroutine(BlinkLockOverlay());
        }
        else {
            paymentLock.SetActive(false);
            if (blinkingCoroutine != null) {
                StopCoroutine(blinkingCoroutine);
                blinkingCoroutine = null;
            }
        }
    }

    public bool IsNeedToPay() {
        return needToPay;
    }
}
