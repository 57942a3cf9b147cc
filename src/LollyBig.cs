/*
 * Drives a large enemy through a state machine of idle, walking, attack and hang states. The AI
 * coroutine starts one state handler at a time and waits for it to finish before it reads the
 * state again. Each handler polls its sensors: child trigger checks, a linecast sight test, and
 * the MetalObject magnetic field flag. It then sets animator bools to walk or attack, and writes
 * the next state before it returns. A second coroutine reads the same state field every frame to
 * blink two bulb children. The state machine never calls the public step, sound and earthquake
 * methods itself.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(MetalObject))]
[RequireComponent(typeof(Rigidbody2D))]
public class LollyBig : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one roar timer and roars from all of them come at least
    /// lollyRoarInterval apart. Starting at float.MinValue makes Time.time minus it huge, so the
    /// first roar always plays.
    /// </summary>
    private static float lastLollyRoar = float.MinValue;

    // Constants
    const int maxHitPoints = 10;

    /// <summary>
    /// Largest gap on each axis, in world units, at which the player can be seen. The test is a
    /// square, not a circle, so a player 15 units away on both axes still counts.
    /// </summary>
    private readonly float distanceToRecognize = 16f;
    /// <summary>
    /// Horizontal distance under which the player counts as centered for the center attack. For
    /// example, 1.5 units apart qualifies and 2.2 does not.
    /// </summary>
    private readonly float attackCenterMaxDistanceToPlayer = 2.15f;
    private readonly float attackEarthquakeAmplitude = 0.4f;
    /// <summary>
    /// Starting rise speed in the hang state. It then grows by 10 units per second for every second
    /// spent hanging.
    /// </summary>
    private readonly float magneticFieldInitialFlySpeed = 2.5f;
    /// <summary>
    /// Minimum seconds between roars, checked against the shared lastLollyRoar.
    /// </summary>
    private readonly float lollyRoarInterval = 5f;

    // Fields
    private Animator animator;
    private GameObject redBulb;
    private GameObject greenBulb;
    private TriggerCheck leftGroundCheck;
    private TriggerCheck rightGroundCheck;
    private TriggerCheck leftWallCheck;
    private TriggerCheck rightWallCheck;
    private TriggerCheck leftPlayerCheck;
    private TriggerCheck rightPlayerCheck;
    private Player player;
    private Rigidbody2D playerRigidbody;
    private Rigidbody2D lollyRigidbody;
    private MetalObject metalObject;
    private float walkSpeed;
    private float playerHeight;
    private float lollyHeight;
    private bool alertMode;
    private int collidersLayerMask;
    /// <summary>
    /// The AI handlers read and write this, and BlinkBulbs reads it every frame. Each handler sets
    /// it just before it returns, and AI dispatches on the new value after a one-frame yield.
    /// </summary>
    private LollyBigState state;
    /// <summary>
    /// Reused by every LollySeePlayer call so linecasts do not allocate. Its contents are never
    /// read, only the hit count.
    /// </summary>
    private readonly RaycastHit2D[] hitPointResults = new RaycastHit2D[maxHitPoints];
    /// <summary>
    /// Counts step sounds so PlayStepSound can alternate pitch by parity.
    /// </summary>
    private int step;

    // Methods
    void Start()
    {
        animator = GetComponent<Animator>();

        // The player is looked up by name once. Every later distance and sight check reads its
        // transform.
        player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
        playerRigidbody = player.GetComponent<Rigidbody2D>();
        lollyRigidbody = GetComponent<Rigidbody2D>();
        metalObject = GetComponent<MetalObject>();
        walkSpeed = Objects.LollyBig.WalkSpeed;

        // Each named child must exist. Transform.Find returns null for a missing child and the
        // chained call then throws, which aborts Start before the coroutines begin.
        redBulb = transform.Find(Objects.LollyBig.RedBulb).gameObject;
        greenBulb = transform.Find(Objects.LollyBig.GreenBulb).gameObject;
        leftGroundCheck = transform.Find(Objects.LollyBig.LeftGroundCheck).GetComponent<TriggerCheck>();
        rightGroundCheck = transform.Find(Objects.LollyBig.RightGroundCheck).GetComponent<TriggerCheck>();
        leftWallCheck = transform.Find(Objects.LollyBig.LeftWallCheck).GetComponent<TriggerCheck>();
        rightWallCheck = transform.Find(Objects.LollyBig.RightWallCheck).GetComponent<TriggerCheck>();
        leftPlayerCheck = transform.Find(Objects.LollyBig.LeftPlayerCheck).GetComponent<TriggerCheck>();
        rightPlayerCheck = transform.Find(Objects.LollyBig.RightPlayerCheck).GetComponent<TriggerCheck>();

        // Bit mask for the single Colliders layer, so sight linecasts ignore objects on every
        // other layer.
        collidersLayerMask = 1 << LayerMask.NameToLayer("Colliders");

        // Full sprite heights in world units, twice the bounds extents. For example, extents of 1
        // give a height of 2. They lift the position checks from the pivot up into the body.
        playerHeight = player.GetComponent<SpriteRenderer>().bounds.extents.y * 2f;
        lollyHeight = this.GetComponent<SpriteRenderer>().bounds.extents.y * 2f;

        state = LollyBigState.IDLE;
        SetRedBulbVisible(false);
        SetGreenBulbVisible(false);

        // Both coroutines start only after the bulbs, checks and state are assigned, since both
        // read them from their first frame.
        StartCoroutine(AI());
        StartCoroutine(BlinkBulbs());
    }

    private IEnumerator AI()
    {
        while (true)
        {
            // A handler runs to completion before the next dispatch. A state value with no branch
            // here costs only one frame per loop.
            if (state == LollyBigState.IDLE)
                yield return StartCoroutine(HandleIdleState());
            else if (state == LollyBigState.WALKING)
                yield return StartCoroutine(HandleWalkingState());
            else if (state == LollyBigState.ATTACK)
                yield return StartCoroutine(HandleAttackState());
            else if (state == LollyBigState.HANG)
                yield return StartCoroutine(HandleHangState());

            // Adds one more frame between handlers, on top of each handler's own final wait.
            yield return null;
        }
    }

    private IEnumerator HandleIdleState()
    {
        // Conditions to exit IDLE state
        var canAttackPlayer = false;
        var underMagneticField = false;

        // The sight test in the condition runs before the body. If the player is already visible,
        // the body is skipped and the handler goes straight to WALKING. The two flags are
        // refreshed only inside the body.
        while (!underMagneticField && !canAttackPlayer && !LollySeePlayer(GetLollyPosition(), GetPlayerPosition()))
        {
            underMagneticField = IsUnderMagneticField();
            canAttackPlayer = CanAttackPlayer();

            StopWalking();

            // Polls every 0.5 s while nothing happens. Once a flag turns true it yields a single
            // frame, so the switch happens right away.
            if (underMagneticField || canAttackPlayer)
                yield return null;
            else
                yield return new WaitForSeconds(0.5f);
        }

        // Stage logics
        if (underMagneticField)
        {
            // Magnetic field wins over attack, which wins over walking, in the order the flags are
            // tested.
            state = LollyBigState.HANG;
            yield return null;
        }
        else if (canAttackPlayer)
        {
            state = LollyBigState.ATTACK;
            yield return null;
        }
        else
        {
            // Roars only when the shared timer allows, with a pitch picked at random from two
            // values.
            if (Time.time - lastLollyRoar > lollyRoarInterval) {
                lastLollyRoar = Time.time;
                SoundManager.PlayOnceWithPitch(Audio.LOLLY_ROAR, Random.value > 0.5f ? 0.75f : 0.9f);
            }

            state = LollyBigState.WALKING;
            // Pauses 0 to 2 seconds before the walking handler starts.
            yield return new WaitForSeconds(Random.value * 2f);
        }
    }

    private IEnumerator HandleWalkingState()
    {
        // Conditions to exit WALKING state
        var canAttackPlayer = false;
        var collidesWithExplosive = false;
        var underMagneticField = false;

        // Walking continues only while the player stays in sight. Losing sight ends the loop and
        // leads back to IDLE.
        while (!underMagneticField && !canAttackPlayer && !collidesWithExplosive && LollySeePlayer(GetLollyPosition(), GetPlayerPosition()))
        {
            // Positions are read once per pass, so the debug line and the direction choice use the
            // same values.
            var lollyPosition = GetLollyPosition();
            var playerPosition = GetPlayerPosition();

            canAttackPlayer = CanAttackPlayer();
            collidesWithExplosive = CollidesWithExplosive();
            underMagneticField = IsUnderMagneticField();

            Debug.DrawLine(lollyPosition, playerPosition, Color.yellow);

            // Walks toward the player's side only if that side's ground check touches colliders
            // and its wall check is clear. Explodables count as walls, so an explodable at the
            // right wall check stops the walk, and CollidesWithExplosive then leads to ATTACK.
            if (playerPosition.x > lollyPosition.x)
            {
                if (HasGroundRight() && !HasWallRight())
                    StartWalkingRight();
                else
                    StopWalking();
            }
            else
            {
                if (HasGroundLeft() && !HasWallLeft())
                    StartWalkingLeft();
                else
                    StopWalking();
            }

            // Re-checks every 0.15 s, or on the next frame once an exit flag is set.
            if (underMagneticField || canAttackPlayer || collidesWithExplosive)
                yield return null;
            else
                yield return new WaitForSeconds(0.15f);
        }

        // Stage logics
        if (underMagneticField)
        {
            state = LollyBigState.HANG;
            yield return null;
        }
        else if (canAttackPlayer || collidesWithExplosive)
        {
            state = LollyBigState.ATTACK;
            yield return null;
        }
        else
        {
            // Reached when sight is lost. The steam sound is queued with a 2-second delay.
            PlaySteamSound();
            state = LollyBigState.IDLE;
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void PlaySteamSound()
    {
        // Picks one of two steam sounds with equal chance.
        var sound = UnityEngine.Random.value > 0.5f ? Audio.LOLLY_STEAM_1 : Audio.LOLLY_STEAM_2;
        SoundManager.PlayOnceDelayed(sound, 2f);
    }

    private IEnumerator HandleAttackState()
    {
        // Starts true so the body runs at least once whenever the player is visible, even when
        // ATTACK was entered for an explodable. Example with the player out of reach: the first
        // pass sets this false, attacks the explodable's side once, waits 0.25 s and leaves the
        // loop.
        var canAttackPlayer = true;

        while (canAttackPlayer && LollySeePlayer(GetLollyPosition(), GetPlayerPosition()))
        {
            canAttackPlayer = CanAttackPlayer();

            StopWalking();

            if (canAttackPlayer)
            {
                // Left takes precedence over right. Center is used when neither side qualifies,
                // because CanAttackPlayer was still true.
                if (CanAttackPlayerLeft())
                    AttackLeft();
                else if (CanAttackPlayerRight())
                    AttackRight();
                else
                    AttackCenter();
            }
            else if (CollidesWithExplosiveLeft())
            {
                AttackLeft();
            }
            else if (CollidesWithExplosiveRight())
            {
                AttackRight();
            }

            yield return new WaitForSeconds(0.25f);
        }

        // Clears all attack bools so no attack animation stays latched after leaving ATTACK.
        StopAttacks();

        // A visible player means chasing resumes. Otherwise the enemy drops back to IDLE after a
        // short pause.
        if (LollySeePlayer(GetLollyPosition(), GetPlayerPosition()))
        {
            state = LollyBigState.WALKING;
            yield return null;
        }
        else
        {
            state = LollyBigState.IDLE;
            yield return new WaitForSeconds(0.25f);
        }
    }

    private IEnumerator HandleHangState()
    {
        // Kinematic so gravity and collisions do not fight the manual position writes below. The
        // handler's last steps set Dynamic again.
        lollyRigidbody.bodyType = RigidbodyType2D.Kinematic;
        // May have no value while no field point is found. The loop keeps asking until one
        // appears.
        var fieldPoint = metalObject.GetMagneticFieldTopCenterPoint();

        // Fly up smoothly in magnetic field:
        var speed = magneticFieldInitialFlySpeed;
        // The body stops this many units below the field's top center point.
        float yOffset = 2.5f;

        while (IsUnderMagneticField())
        {
            if (!fieldPoint.HasValue)
            {
                // Magnetic field not found, just retries until a new "top center point" is found.
                fieldPoint = metalObject.GetMagneticFieldTopCenterPoint();
            }

            // The walk, attack and hang bools are reasserted every frame while hanging.
            StopAttacks();
            StopWalking();
            SetHangStateEnabled(true);

            var pos = this.transform.position;
            var newY = pos.y + Time.deltaTime * speed;

            // Accelerates at 10 units per second squared. After half a second the speed is 2.5 + 5
            // = 7.5.
            speed += Time.deltaTime * 10;

            if (fieldPoint.HasValue)
            {
                // Clamps the rise at the field point minus yOffset. For example, a point at y 12
                // caps the position y at 9.5.
                if (newY >= fieldPoint.Value.y - yOffset)
                    newY = fieldPoint.Value.y - yOffset;

                var newX = pos.x;
                var distanceFromXPoint = Mathf.Abs(newX - fieldPoint.Value.x);

                // Moves toward the field x by 3 times the remaining distance per second, an easing
                // that slows as it closes in. For example, 2 units off in a 1/60 s frame moves 0.1
                // units.
                if (newX < fieldPoint.Value.x)
                    newX += (Time.deltaTime * distanceFromXPoint * 3f);
                else
                    newX -= (Time.deltaTime * distanceFromXPoint * 3f);

                this.transform.position = new Vector2(newX, newY);
            }
            else
            {
                // With no field point yet, it only rises and keeps its x.
                this.transform.position = new Vector2(pos.x, newY);
            }

            yield return null;
        }

        // Field gone: clear the hang animation, restore physics and return to IDLE.
        SetHangStateEnabled(false);
        state = LollyBigState.IDLE;
        lollyRigidbody.bodyType = RigidbodyType2D.Dynamic;
        yield return null;
    }

    private bool HasGroundLeft()
    {
        return leftGroundCheck.IsTriggeredByColliders();
    }

    private bool HasGroundRight()
    {
        return rightGroundCheck.IsTriggeredByColliders();
    }

    private bool HasWallLeft()
    {
        // Explodables count as walls, so walking also stops in front of them.
        return (leftWallCheck.IsTriggeredByColliders() || leftWallCheck.IsTriggeredByExplodable());
    }

    private bool HasWallRight()
    {
        return (rightWallCheck.IsTriggeredByColliders() || rightWallCheck.IsTriggeredByExplodable());
    }

    private bool CanAttackPlayer()
    {
        return CanAttackPlayerLeft() || CanAttackPlayerRight() || CanAttackPlayerCenter();
    }

    private bool CanAttackPlayerLeft()
    {
        // A side attack is ruled out whenever the center attack qualifies, so center and a side
        // are never true together.
        var playerIsNotInCenter = !CanAttackPlayerCenter();
        return leftPlayerCheck.IsTriggeredByPlayer() && playerIsNotInCenter;
    }

    private bool CanAttackPlayerRight()
    {
        var playerIsNotInCenter = !CanAttackPlayerCenter();
        return rightPlayerCheck.IsTriggeredByPlayer() && playerIsNotInCenter;
    }

    private bool CanAttackPlayerCenter()
    {
        var lollyX = GetLollyPosition().x;
        var playerX = GetPlayerPosition().x;
        // The player counts as centered when it is within the center distance horizontally and
        // touching either wall check. For example, lolly x 10 and player x 11.5 differ by 1.5,
        // which is under 2.15.
        var isPlayerInCenter = Mathf.Abs(lollyX - playerX) < attackCenterMaxDistanceToPlayer;

        return isPlayerInCenter && (leftWallCheck.IsTriggeredByPlayer() || rightWallCheck.IsTriggeredByPlayer());
    }

    private bool CollidesWithExplosive()
    {
        return CollidesWithExplosiveLeft() || CollidesWithExplosiveRight();
    }

    private bool CollidesWithExplosiveLeft()
    {
        return leftWallCheck.IsTriggeredByExplodable();
    }

    private bool CollidesWithExplosiveRight()
    {
        return rightWallCheck.IsTriggeredByExplodable();
    }

    /// <summary>
    /// Eye point for sight tests: the pivot's x, and a y four fifths up the sprite. A 5-unit-tall
    /// sprite puts it 4 units above the pivot.
    /// </summary>
    private Vector2 GetLollyPosition()
    {
        var x = this.transform.position.x;
        var y = this.transform.position.y + lollyHeight * 4 / 5; // block center
        
        return new Vector2(x, y);
    }

    /// <summary>
    /// Target point of the sight linecast, at half the player's sprite height above its pivot.
    /// </summary>
    private Vector2 GetPlayerPosition()
    {
        var x = player.transform.position.x;
        var y = player.transform.position.y + playerHeight / 2;

        return new Vector2(x, y);
    }

    private IEnumerator BlinkBulbs()
    {
        // Cycles from 0 to 1. The 0.5 threshold splits each cycle into two halves for the on and
        // off patterns.
        float blinkTimeline = 0f;

        while (true)
        {
            switch (state)
            {
                case LollyBigState.IDLE:
                    SetRedBulbVisible(false);
                    SetGreenBulbVisible(blinkTimeline > 0.5f);
                    break;
                case LollyBigState.WALKING:
                case LollyBigState.HANG:
                case LollyBigState.TRANSFORMATION:
                    SetRedBulbVisible(blinkTimeline <= 0.5f);
                    SetGreenBulbVisible(blinkTimeline > 0.5f);
                    break;
                case LollyBigState.ATTACK:
                    SetRedBulbVisible(blinkTimeline <= 0.5f);
                    SetGreenBulbVisible(false);
                    break;
            }

            // Runs four times faster in ATTACK and HANG, which makes one cycle last 0.25 s instead
            // of 1 s.
            blinkTimeline += Time.deltaTime * ((state == LollyBigState.ATTACK || state == LollyBigState.HANG) ? 4 : 1);

            if (blinkTimeline > 1f)
            {
                blinkTimeline = 0f;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Cheap range checks on each axis run first. Only inside the square does it cast a line, and
    /// any collider on the Colliders layer between the two points blocks sight.
    /// </summary>
    private bool LollySeePlayer(Vector2 lollyPosition, Vector2 playerPosition)
    {
        var deltaX = lollyPosition.x - playerPosition.x;
        if (Mathf.Abs(deltaX) > distanceToRecognize)
        {
            return false;
        }

        var deltaY = lollyPosition.y - playerPosition.y;
        if (Mathf.Abs(deltaY) > distanceToRecognize)
        {
            return false;
        }

        var collidersOnTheWay = Physics2D.LinecastNonAlloc(lollyPosition, playerPosition, hitPointResults, collidersLayerMask);

        return collidersOnTheWay == 0;
    }

    private bool IsUnderMagneticField()
    {
        return metalObject.IsUnderMagneticField();
    }

    /// <summary>
    /// Walking is driven only through animator bools, which are always set as an exclusive left or
    /// right pair.
    /// </summary>
    private void StartWalkingLeft()
    {
        animator.SetBool(Objects.LollyBig.Animation.WalkLeftState, true);
        animator.SetBool(Objects.LollyBig.Animation.WalkRightState, false);
    }

    private void StartWalkingRight()
    {
        animator.SetBool(Objects.LollyBig.Animation.WalkLeftState, false);
        animator.SetBool(Objects.LollyBig.Animation.WalkRightState, true);
    }

    private void StopWalking()
    {
        animator.SetBool(Objects.LollyBig.Animation.WalkLeftState, false);
        animator.SetBool(Objects.LollyBig.Animation.WalkRightState, false);
    }

    /// <summary>
    /// Each attack method sets exactly one of the three attack bools, so the animator never sees
    /// two at once.
    /// </summary>
    private void AttackCenter()
    {
        animator.SetBool(Objects.LollyBig.Animation.AttackLeftState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackRightState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackCenterState, true);
    }

    private void AttackLeft()
    {
        animator.SetBool(Objects.LollyBig.Animation.AttackLeftState, true);
        animator.SetBool(Objects.LollyBig.Animation.AttackRightState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackCenterState, false);
    }

    private void AttackRight()
    {
        animator.SetBool(Objects.LollyBig.Animation.AttackLeftState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackRightState, true);
        animator.SetBool(Objects.LollyBig.Animation.AttackCenterState, false);
    }

    private void StopAttacks()
    {
        animator.SetBool(Objects.LollyBig.Animation.AttackLeftState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackRightState, false);
        animator.SetBool(Objects.LollyBig.Animation.AttackCenterState, false);
    }

    private void SetHangStateEnabled(bool isEnabled)
    {
        animator.SetBool(Objects.LollyBig.Animation.HangState, isEnabled);
    }

    private void SetRedBulbVisible(bool visible)
    {
        redBulb.SetActive(visible);
    }

    private void SetGreenBulbVisible(bool visible)
    {
        greenBulb.SetActive(visible);
    }

    /// <summary>
    /// Moves the transform directly by walkSpeed world units per call, bypassing the rigidbody.
    /// </summary>
    public void StepLeft()
    {
        var pos = transform.position;
        transform.position = new Vector2(pos.x - walkSpeed, pos.y);
    }

    public void StepRight()
    {
        var pos = transform.position;
        transform.position = new Vector2(pos.x + walkSpeed, pos.y);
    }

    /// <summary>
    /// Shakes GameManager's earthquake with the fixed attack amplitude of 0.4.
    /// </summary>
    public void DoSmallEarthquake()
    {
        GameManager.GetEarthquake().Shake(attackEarthquakeAmplitude);
    }

    public void PlayStepSound()
    {
        // Alternates the pitch 0.9, 0.8, 0.9 and so on across successive calls.
        var pitch = step % 2 == 0 ? 0.9f : 0.8f;
        SoundManager.PlayOnceWithPitch(Audio.LOLLY_STEP, pitch);
        step++;
    }

    public void PlayAttackSideSound()
    {
        // Uses the same clip as the center attack sound and differs only in pitch.
        var pitch = 1.2f;
        SoundManager.PlayOnceWithPitch(Audio.LOLLY_ATTACK, pitch);
    }

    public void PlayAttackCenterSound()
    {
        var pitch = 0.85f;
        SoundManager.PlayOnceWithPitch(Audio.LOLLY_ATTACK, pitch);
    }

    public void PlayScreamShortSound()
    {
        // Plays one of two short screams with equal chance.
        SoundManager.PlayOnce(Random.value > 0.5f ? Audio.LOLLY_SCREAM_SHORT_1 : Audio.LOLLY_SCREAM_SHORT_2);
    }

    public void PlayScreamLongSound()
    {
        SoundManager.PlayOnce(Audio.LOLLY_SCREAM_LONG);
    }
}
