/*
 * Runs a box-making machine as a coroutine state machine: the AI loop cycles between idle, box
 * creation and a ladle open/close throw, while a separate Bulb coroutine turns the recorded bulb
 * state into visibility and beeps. Update latches a power signal from either a SpringPowerButton
 * or a Wire (Start requires exactly one) into hasPowerOnFlag, and the idle handler consumes it.
 * Spawned boxes are tracked in a fixed array of maxBoxesCount slots, and destroyed boxes compare
 * equal to null, which frees their slot. Each state handler sets factoryState before it returns,
 * and AI waits 0.25 s before dispatching the next state.
 */
using System.Collections;
using UnityEngine;

public class BoxFactory : MonoBehaviour
{
    public SpringPowerButton button;
    public Wire wire;
    public GameObject box;
    /// <summary>
    /// Number of box slots. It is read once in Awake, so changing it later does not resize the
    /// array. At 0, NoFreeSpace is always true and no box is ever made.
    /// </summary>
    public int maxBoxesCount = 1;

    private readonly string leftLadleName = "Left Ladle";
    private readonly string rightLadleName = "Right Ladle";
    private readonly string leftSmokeGeneratorName = "Left Smoke Generator";
    private readonly string rightSmokeGeneratorName = "Right Smoke Generator";
    private readonly string bulbName = "Bulb";
    private readonly float openDuration = 0.25f;
    private readonly float closeDuration = 0.5f;
    private readonly float blinkPeriod = 0.2f;

    private SpriteRenderer spriteRenderer;
    private GameObject leftLadle;
    private GameObject rightLadle;
    private GameObject leftSmokeGenerator;
    private GameObject rightSmokeGenerator;
    private GameObject bulb;
    private GameObject[] boxInstances;
    private State factoryState;
    private BulbState bulbState;
    private bool hasPowerOnFlag;
    private float blinkTimer;

    /// <summary>
    /// Closed (start) and open (end) local X positions of the ladles. Start snaps the ladles to the
    /// start values.
    /// </summary>
    private float leftLadleStart = -0.77f;
    private float rightLadleStart = 0.826f;
    private float leftLadleEnd = -1.23f;
    private float rightLadleEnd = 1.228f;

    private enum BulbState
    {
        OFF,
        ON,
        BLINK
    }

    private enum State
    {
        IDLE,
        OPEN_LADLE,
        CLOSE_LADLE,
        CREATE_BOX
    }

    private void Awake()
    {
        // Allocated in Awake so the array exists before Start launches the coroutines that read
        // it.
        boxInstances = new GameObject[maxBoxesCount];
    }

    private void Start()
    {
        // Exactly one power source must be set. IsPowerOn checks the button first and falls back
        // to the wire.
        if ((button == null && wire == null) || (button != null && wire != null))
        {
            throw new System.Exception("Assign EITHER button OR wire game objects on factory!");
        }
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Children are found by name. A missing child makes Find return null, and the .gameObject
        // access then throws.
        leftLadle = transform.Find(leftLadleName).gameObject;
        rightLadle = transform.Find(rightLadleName).gameObject;
        leftSmokeGenerator = transform.Find(leftSmokeGeneratorName).gameObject;
        rightSmokeGenerator = transform.Find(rightSmokeGeneratorName).gameObject;
        bulb = transform.Find(bulbName).gameObject;
        var leftLadlePosition = leftLadle.transform.localPosition;
        var rightLadlePosition = rightLadle.transform.localPosition;
        leftLadle.transform.localPosition = new Vector2(leftLadleStart, leftLadlePosition.y);
        rightLadle.transform.localPosition = new Vector2(rightLadleStart, rightLadlePosition.y);
        SetBulbState(BulbState.OFF);
        SetSmokeGeneratorsEnabled(false);
        // Both coroutines run for the factory's lifetime. SetBulbState only records a state, and
        // the Bulb coroutine applies it on its next frame.
        StartCoroutine(Bulb());
        StartCoroutine(AI());
    }

    private void Update()
    {
        // Power is latched only while idle, so presses during opening, closing or creation are
        // dropped. HandleIdleState clears the flag when it acts on it.
        if (factoryState == State.IDLE && IsPowerOn())
        {
            hasPowerOnFlag = true;
        }
    }

    private bool IsPowerOn()
    {
        if (button != null)
        {
            return button.IsPowerOn();
        }
        else if (wire != null)
        {
            return wire.HasPower();
        }
        return false;
    }

    /// <summary>
    /// Maps bulbState to bulb visibility every frame. In BLINK with blinkPeriod 0.2, the bulb is
    /// dark for timer phases 0–0.1 and lit for 0.1–0.2. Because OFF and ON reset the timer, a blink
    /// always starts dark.
    /// </summary>
    private IEnumerator Bulb()
    {
        var isBulbActive = false;
        while (gameObject != null)
        {
            if (bulbState == BulbState.OFF)
            {
                bulb.SetActive(false);
                blinkTimer = 0;
            }
            else if (bulbState == BulbState.ON)
            {
                bulb.SetActive(true);
                blinkTimer = 0;
            }
            else if (bulbState == BulbState.BLINK)
            {
                bulb.SetActive(blinkTimer % blinkPeriod > blinkPeriod / 2);
                blinkTimer += Time.deltaTime;
            }
            // Beeps on each off-to-on edge of the bulb, but only while the factory sprite is on
            // screen. A steady ON beeps once, while BLINK beeps every period.
            if (!isBulbActive && bulb.activeSelf && spriteRenderer.isVisible)
            {
                SoundManager.PlayOnce(Audio.WOOD_BOX_FACTORY_BEEP);
            }
            isBulbActive = bulb.activeSelf;
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Runs one state handler to completion, then pauses 0.25 s. The handler itself picks the next
    /// state by writing factoryState.
    /// </summary>
    private IEnumerator AI()
    {
        while (gameObject != null)
        {
            switch (factoryState)
            {
                case State.IDLE:
                    yield return StartCoroutine(HandleIdleState());
                    break;

                case State.OPEN_LADLE:
                    yield return StartCoroutine(HandleOpenLadleState());
                    break;

                case State.CLOSE_LADLE:
                    yield return StartCoroutine(HandleCloseLadleState());
                    break;

                case State.CREATE_BOX:
                    yield return StartCoroutine(HandleCreateBoxState());
                    break;
            }
            yield return new WaitForSeconds(0.25f);
        }
        yield return null;
    }

    private IEnumerator HandleIdleState()
    {
        SetSmokeGeneratorsEnabled(false);
        SetBulbState(BulbState.OFF);
        // Waits while the slots are full or a box sits in the drop zone, leaving early only when a
        // latched power signal is consumed. With free space and no box in the zone, the loop is
        // skipped and a new box is made without any power.
        while (NoFreeSpace() || HasBoxToThrow())
        {
            if (hasPowerOnFlag)
            {
                hasPowerOnFlag = false;
                break;
            }
            yield return new WaitForSeconds(0.25f);
        }
        // After the wait there are three outcomes. If the slots are full and nothing is in the
        // zone, the factory stays idle and a consumed power signal is wasted. If a box is in the
        // zone, the ladle throw starts. Otherwise a box is created.
        if (NoFreeSpace() && !HasBoxToThrow())
        {
            factoryState = State.IDLE;
            yield return new WaitForSeconds(0.25f);
        }
        else if (HasBoxToThrow())
        {
            factoryState = State.OPEN_LADLE;
            yield return null;
        }
        else
        {
            factoryState = State.CREATE_BOX;
            yield return null;
        }
    }

    /// <summary>
    /// The drop zone lies strictly between the factory's Y and 3.7 units below it. A new box spawns
    /// 0.914 below the factory, e.g. factory y=10 and box y=9.086 give a distance of -0.914, so a
    /// fresh box counts at once.
    /// </summary>
    private bool HasBoxToThrow()
    {
        foreach (var box in boxInstances)
        {
            if (box != null)
            {
                var factoryY = transform.position.y;
                var boxY = box.transform.position.y;
                var distanceY = boxY - factoryY;
                if (distanceY > -3.7f && distanceY < 0.0)
                {
                    return true;
                }
            }

        }
        return false;
    }

    private IEnumerator HandleOpenLadleState()
    {
        SetBulbState(BulbState.ON);
        yield return StartCoroutine(OpenLadle());
        factoryState = State.CLOSE_LADLE;
        // The ladles stay open for 1 s before AI, after its own 0.25 s pause, runs the close step.
        yield return new WaitForSeconds(1.0f);
    }

    private IEnumerator HandleCloseLadleState()
    {
        SetBulbState(BulbState.OFF);
        yield return StartCoroutine(CloseLadle());
        factoryState = State.IDLE;
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator HandleCreateBoxState()
    {
        SetBulbState(BulbState.BLINK);
        SetSmokeGeneratorsEnabled(true);
        // Random pitch between 0.8 and 1.2.
        var pitch = 0.8f + Random.value * 0.4f;
        if (spriteRenderer.isVisible)
        {
            SoundManager.PlayOnceWithPitch(Audio.WOOD_BOX_FACTORY_STEAM, pitch);
        }
        // Waits six blink periods (1.2 s), then re-checks free space before spawning.
        yield return new WaitForSeconds(blinkPeriod * 6);
        if (!NoFreeSpace())
        {
            CreateTNTBox();
        }
        // Smoke stays on here; HandleIdleState turns it off on the next pass.
        factoryState = State.IDLE;
    }

    private void CreateTNTBox()
    {
        var factoryPosition = transform.position;
        var offsetX = -0.837f;
        var offsetY = -0.914f;
        var position = new Vector2(factoryPosition.x + offsetX, factoryPosition.y + offsetY);
        var boxInstance = Instantiate(box, position, Quaternion.identity);
        var breakable = boxInstance.GetComponent<BreakableEntity>();
        // BreakableEntity is optional; when present, its explosion is flagged as double size.
        if (breakable)
        {
            breakable.explosionDoubleSize = true;
        }
        // Stores the box in the first empty slot. The only caller checks NoFreeSpace first, and a
        // count below maxBoxesCount means some slot is empty.
        for (var i = 0; i < maxBoxesCount; i++)
        {
            if (boxInstances[i] == null)
            {
                boxInstances[i] = boxInstance;
                break;
            }
        }
    }

    /// <summary>
    /// Moves both ladles linearly from start to end X over openDuration (0.25 s), keeping their Y.
    /// For the left ladle (start -0.77, end -1.23), at 0.125 s the phase is 0.5, giving -0.77 +
    /// (-0.46 × 0.5) = -1.0.
    /// </summary>
    private IEnumerator OpenLadle()
    {
        var startTime = Time.time;
        while (Time.time - startTime < openDuration)
        {
            var phase = Mathf.Clamp01(1.0f * (Time.time - startTime) / openDuration);
            var offsetLeftX = (leftLadleEnd - leftLadleStart) * phase;
            var offsetRightX = (rightLadleEnd - rightLadleStart) * phase;
            var positionLeftY = leftLadle.transform.localPosition.y;
            var positionRightY = rightLadle.transform.localPosition.y;
            leftLadle.transform.localPosition = new Vector2(leftLadleStart + offsetLeftX, positionLeftY);
            rightLadle.transform.localPosition = new Vector2(rightLadleStart + offsetRightX, positionRightY);
            yield return null;
        }
        yield return null;
    }

    private IEnumerator CloseLadle()
    {
        var startTime = Time.time;
        while (Time.time - startTime < closeDuration)
        {
            // Phase runs from 1 down to 0 over closeDuration (0.5 s). The ladles travel back from
            // end to start at half the opening speed.
            var phase = 1.0f - Mathf.Clamp01(1.0f * (Time.time - startTime) / closeDuration);
            var offsetLeftX = (leftLadleEnd - leftLadleStart) * phase;
            var offsetRightX = (rightLadleEnd - rightLadleStart) * phase;
            var positionLeftY = leftLadle.transform.localPosition.y;
            var positionRightY = rightLadle.transform.localPosition.y;
            leftLadle.transform.localPosition = new Vector2(leftLadleStart + offsetLeftX, positionLeftY);
            rightLadle.transform.localPosition = new Vector2(rightLadleStart + offsetRightX, positionRightY);
            yield return null;
        }
        yield return null;
    }

    private void SetBulbState(BulbState state)
    {
        bulbState = state;
    }

    private void SetSmokeGeneratorsEnabled(bool active)
    {
        leftSmokeGenerator.SetActive(active);
        rightSmokeGenerator.SetActive(active);
    }

    /// <summary>
    /// Counts live boxes. The implicit bool check is false for destroyed objects, so a destroyed
    /// box frees its slot.
    /// </summary>
    private int GetBoxesCount()
    {
        var count = 0;
        foreach (var box in boxInstances)
        {
            if (box)
            {
                ++count;
            }
        }
        return count;
    }

    private bool NoFreeSpace()
    {
        return GetBoxesCount() >= maxBoxesCount;
    }
}
