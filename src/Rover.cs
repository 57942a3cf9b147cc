/*
 * Runs an enemy walker in a 2D Unity scene. A long-running AI coroutine dispatches on a state
 * field (idle, walking, shoot, stomp, turn), and each handler runs until it sets the next state
 * and breaks. Sight checks cast lines from an offset body point to the player's top and bottom
 * points against collider and explodable layers, and distance tests choose between chasing,
 * stomping and laser shots. A second coroutine eases the arm and blaster toward target angles that
 * the handlers set through SetArmAngles. Public methods expose stepping, a small shake, plasma
 * firing and step sounds, and laser collisions raise a hit flag that the idle handler reacts to.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Start reads both components with GetComponent, so Unity adds them whenever this script is added.
/// </summary>
[RequireComponent(typeof(BreakableEntity))]
[RequireComponent(typeof(Animator))]
public class Rover : MonoBehaviour {

  public GameObject plasma;

  /// <summary>
  /// Holds the x scale of the last player laser that hit; in the idle handler a positive value
  /// turns the rover left.
  /// </summary>
  float playerLaserDirection;
  /// <summary>
  /// Set by collisions; the idle handler consumes it and clears it.
  /// </summary>
  bool hasPlayerLaserHit;

  /// <summary>
  /// Size of the reusable linecast buffer; sight checks only compare the hit count with zero, so a
  /// full buffer still reads as blocked.
  /// </summary>
  const int maxHitPoints = 10;

  /// <summary>
  /// World units the parent moves per DoStep call, with the sign taken from facing.
  /// </summary>
  private readonly float stepIncrement = 0.09f;
  /// <summary>
  /// Degrees added to the arm target every 0.25 s in the increasing-angle attacks; 20 ticks add up
  /// to 30 degrees before clamping.
  /// </summary>
  private readonly float angleIncreaseStep = 1.5f;

  private readonly float roverSeePlayerSoundInterval = 3.0f;
  /// <summary>
  /// float.MinValue makes the first interval check pass, so the first sighting always plays a
  /// sound.
  /// </summary>
  private float lastRoverSeePlayerSoundTime = float.MinValue;

  private readonly float moveArmSoundInterval = 15.0f;
  private float lastMoveArmSoundTime = float.MinValue;

  private Player player;

  private Animator animator;
  private BreakableEntity entity;

  private SpriteRenderer body;
  private SpriteRenderer legs;
  private SpriteRenderer leftBulb;
  private SpriteRenderer rightBulb;
  private SpriteRenderer handRight;
  private SpriteRenderer blaster;
  private SpriteRenderer root;
  private SpriteRenderer pump;
  private SpriteRenderer laserPrepare;
  private SpriteRenderer laserSource;
  private LaserRay laserRay;

  private TriggerCheck wallCheck;
  private TriggerCheck groundCheck;

  /// <summary>
  /// Read by the AI loop on every pass; only the handlers and MoveToTurnState change it.
  /// </summary>
  private RoverState state = RoverState.IDLE;

  private bool lookLeft = false;
  /// <summary>
  /// Walking starts only on the second consecutive clear check, one 0.25 s tick after the path
  /// clears; a wall or missing ground resets it.
  /// </summary>
  private bool walkFromTheNextFrame = false;

  private float playerHeight;
  private int collidersAndExplodableLayerMask;
  private readonly RaycastHit2D[] hitPointResults = new RaycastHit2D[maxHitPoints];

  private readonly Vector3 rotationAxis = new Vector3(0, 0, 1);
  /// <summary>
  /// Starts at the rest pose used by ReleaseArm, which is also the lower clamp in SetArmAngles.
  /// </summary>
  private float armAngle = -140;
  private float blasterAngle = 50;

  private float targetArmAngle;
  private float targetBlasterAngle;

  /// <summary>
  /// Selects the 7 and 5 speed factors in ManageArmAndBlasterRotation instead of 24 and 22.
  /// </summary>
  private bool targetAngleSlowMode = false;

  /// <summary>
  /// A negative value means no attack timer is scheduled; the walking handler arms it on its next
  /// tick.
  /// </summary>
  private float nextTimeForAttack = -1;

  private bool lookLeftOnTurn = false;
  /// <summary>
  /// Twice the camera's orthographic size, which is the full visible height. It is used as the
  /// half-size of a square box around the rover and is recomputed each frame, so zoom changes
  /// apply.
  /// </summary>
  private float distanceToRecognize;
  private RoverState nextStateAfterTurn;

  /// <summary>
  /// Kept between selections so SelectAttackType can leave out the type it returned last time.
  /// </summary>
  private RoverAttackType attackType = RoverAttackType.NOTHING;

  private Camera mainCamera;

  /// <summary>
  /// Ensures the kill statistic is added only once, even if more laser hits arrive after health
  /// reaches zero.
  /// </summary>
  bool trackHealth = true;

  // Use this for initialization
  void Start () {
    player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
    // The sprite height places the top aiming point in GetPlayerTopPosition.
    playerHeight = player.GetComponent<SpriteRenderer>().size.y;
    animator = GetComponent<Animator>();
    entity = GetComponent<BreakableEntity>();
    // The legs renderer is the one on this object itself.
    legs = GetComponent<SpriteRenderer>();
    body = transform.Find(Objects.Rover.Body).GetComponent<SpriteRenderer>();
    leftBulb = body.transform.Find(Objects.Rover.LeftBulb).GetComponent<SpriteRenderer>();
    rightBulb = body.transform.Find(Objects.Rover.RighBulb).GetComponent<SpriteRenderer> ();
    // The wall and ground checks are siblings under the parent, so they move and flip together
    // with it.
    wallCheck = transform.parent.Find (Objects.Rover.WallCheck).GetComponent<TriggerCheck>();
    groundCheck = transform.parent.Find (Objects.Rover.GroundCheck).GetComponent<TriggerCheck> ();
    handRight = body.transform.Find(Objects.Rover.HandRight).GetComponent<SpriteRenderer>();
    blaster = handRight.transform.Find(Objects.Rover.Blaster).GetComponent<SpriteRenderer>();
    pump = blaster.transform.Find(Objects.Rover.Pump).GetComponent<SpriteRenderer>();
    // The parent's renderer is shown only while turning, in place of the hidden parts.
    root = transform.parent.GetComponent<SpriteRenderer>();
    laserRay = blaster.transform.Find(Objects.Rover.LaserRay).gameObject.GetComponent<LaserRay>();
    laserPrepare = laserRay.transform.Find(Objects.Rover.LaserPrepare).GetComponent<SpriteRenderer>();
    laserSource = laserRay.transform.Find(Objects.Rover.LaserSource).GetComponent<SpriteRenderer>();

    collidersAndExplodableLayerMask = LayerMask.GetMask("Colliders", "Explodable");

    mainCamera = Objects.FindByName(Objects.MainCamera.Name).GetComponent<Camera>();

    // A negative world x scale means the rover was placed mirrored; TurnLeft then syncs lookLeft
    // with that.
    bool isLookingLeft = transform.lossyScale.x < 0;

    // Targets equal the current angles, so the rotation coroutine idles until a handler sets new
    // ones.
    targetArmAngle = armAngle;
    targetBlasterAngle = blasterAngle;

    if (isLookingLeft) {
      TurnLeft ();
    }

    UpdateRecognizeBounds ();
    // Both coroutines run for the component's lifetime, and the state field is their only link.
    StartCoroutine(AI());
    StartCoroutine (ManageArmAndBlasterRotation ());
  }
	
	// Update is called once per frame
	void Update () {
    BlinkEyes ();
    // Runs every frame, so walking stops at a wall or ledge between the AI's 0.25 s ticks.
    CheckForWallsAndGround ();
    UpdateRecognizeBounds ();
  }

  void UpdateRecognizeBounds() {
    distanceToRecognize = mainCamera.orthographicSize * 2;
  }

  void CheckForWallsAndGround() {
    if (wallCheck.IsTriggered () || !groundCheck.IsTriggered ()) {
      walkFromTheNextFrame = false;
      StopWalking ();
    }
  }

  void BlinkEyes() {
    // Alpha swings between 0.35 and 0.85, with a period of 2π/4, which is about 1.57 s.
    float blink = Time.time * 4;
    // Sin is on [-1.0, 1.0] interval
    float blinkValue = 0.6f + Mathf.Sin (blink) * 0.25f;
    Color color = new Color (1.0f, 1.0f, 1.0f, blinkValue);
    leftBulb.color = color;
    rightBulb.color = color;
  }

  public void DoStep() {
    // Moves the parent, which carries the checks and the mirroring scale. No step is taken while
    // turning.
    if (state != RoverState.TURN) {
      Transform parent = transform.parent;
      float newX = parent.transform.position.x + (lookLeft ? -stepIncrement : stepIncrement);
      float newY = parent.transform.position.y;
      parent.transform.position = new Vector2 (newX, newY);
    }
  }

  public void DoSmallEarthquake() {
    GameManager.GetEarthquake ().Shake (0.2f);
  }

  /// <summary>
  /// Each handler runs to completion before the next dispatch. The extra yield gives at least one
  /// frame between handlers, even when a handler returns at once.
  /// </summary>
  IEnumerator AI() {

    while (true) {

      if (state == RoverState.IDLE) {
        yield return StartCoroutine (HandleIdleState());
      } else if (state == RoverState.WALKING) {
        yield return StartCoroutine(HandleWalkingState ());
      } else if (state == RoverState.SHOOT) {
        yield return StartCoroutine(HandleShootState ());
      } else if (state == RoverState.STOMP) {
        yield return StartCoroutine(HandleStompState ());
      } else if (state == RoverState.TURN) {
        yield return StartCoroutine(HandleTurnState ());
      }

      yield return null;
	  }
  }

  /// <summary>
  /// Covers every body part except the laser renderers; the turn handler shows the parent renderer
  /// in their place.
  /// </summary>
  void SetRoverPartsVisible(bool visible) {
    legs.enabled = visible;
    leftBulb.enabled = visible;
    rightBulb.enabled = visible;
    handRight.enabled = visible;
    blaster.enabled = visible;
    body.enabled = visible;
    pump.enabled = visible;
  }

  void PlayRoverSeePlayerSound() {
    // Plays at most once per 3 s; the pitch and the clip are each picked 50/50.
    if (Time.time - lastRoverSeePlayerSoundTime > roverSeePlayerSoundInterval) {
      lastRoverSeePlayerSoundTime = Time.time;
      float pitch = UnityEngine.Random.value > 0.5f ? 0.75f : 1.0f;
      SoundManager.PlayOnceWithPitch (UnityEngine.Random.value > 0.5f ? Audio.ROVER_SEE_PLAYER : Audio.ROVER_SEE_PLAYER_2, pitch);
    }
  }

  IEnumerator HandleIdleState() {
    // Clearing the flag on entry ignores hits that landed before idling began.
    hasPlayerLaserHit = false;
    ReleaseArm ();

    while (true) {
      if (IsPlayerFitsIntoRecognizeBounds () && RoverSeePlayer()) {
        // Starts walking when the player is visible and in front, when a laser has hit, or when
        // the player touches the rover from either side.
        if ((IsLookingLeft () && IsPlayerToLeft ()) || (IsLookingRight () && IsPlayerToRight ()) || hasPlayerLaserHit || IsTouchingPlayer()) {
          hasPlayerLaserHit = false;
          state = RoverState.WALKING;

          PlayRoverSeePlayerSound ();

          break;
        }
      }
      else if (hasPlayerLaserHit) {
        bool toLeft = playerLaserDirection > 0;
        MoveToTurnState(toLeft, RoverState.IDLE);
        PlayRoverSeePlayerSound ();

        hasPlayerLaserHit = false;

        break;
      }

      yield return new WaitForSeconds (0.25f);
    }

    // After a turn the AI resumes on the next frame; otherwise it pauses a random 0.25 to 0.5 s.
    if (state == RoverState.TURN) {
      yield return null;
    } else  {
      yield return new WaitForSeconds ((0.25f + UnityEngine.Random.value * 0.25f));
    }
  }

  IEnumerator HandleWalkingState() {
    // Checks run in order each 0.25 s tick: turn toward the player, give up, stomp when close,
    // attack timer, then movement.
    while(true) {
      bool seePlayerBottom = RoverSeePlayerBottom ();
      bool seePlayerTop = RoverSeePlayerTop ();
      bool seePlayer = seePlayerBottom || seePlayerTop;

      if (seePlayer) {
        if (IsLookingLeft () && IsPlayerToRight ()) {
          // The next state stays WALKING, so the chase continues after the flip.
          MoveToTurnState (false, RoverState.WALKING);
          break;
        }
        else if (IsLookingRight () && IsPlayerToLeft ()) {
          MoveToTurnState (true, RoverState.WALKING);
          break;
        }
      }

      if (!IsPlayerFitsIntoRecognizeBounds () || !seePlayer) {
        StopWalking ();
        state = RoverState.IDLE;
        break;
      }

      // The player is within 3 units horizontally and 1.7 to 2.7 units below the rover's body
      // point.
      if (IsPlayerTooClose()) {
        StopWalking ();
        state = RoverState.STOMP;
        break;
      }

      if (nextTimeForAttack < 0) {
        // Delay falls in 0.5 to 1.5 s; a random value of 0.5 gives 1.0 s.
        float delta = UnityEngine.Random.value * (1.5f-0.5f) + 0.5f;
        nextTimeForAttack = Time.time + delta;
      } else if (Time.time > nextTimeForAttack) {
        nextTimeForAttack = -1;
        // A NOTHING result keeps walking, and the cleared timer is rearmed on the next tick.
        attackType = SelectAttackType (attackType);
        if (attackType != RoverAttackType.NOTHING) {
          state = RoverState.SHOOT;
          break;
        }
      }

      // Uses the same wall and ground test as the per-frame check, and also drives the two-tick
      // start handshake.
      if (wallCheck.IsTriggered () || !groundCheck.IsTriggered ()) {
        walkFromTheNextFrame = false;
        StopWalking ();
      } else {
        if (walkFromTheNextFrame) {
          walkFromTheNextFrame = false;
          StartWalking ();
        } else {
          walkFromTheNextFrame = true;
        }
      }

      DrawDebugLinecasts (seePlayerTop, seePlayerBottom);

      yield return new WaitForSeconds (0.25f);
    }

    if (state == RoverState.IDLE) {
      // After losing the player, waits 1 to 2 s before idling.
      yield return new WaitForSeconds (1f + UnityEngine.Random.value);
    }
  }

  RoverAttackType SelectAttackType(RoverAttackType prevAttackType) {
    // Returns early when the player is neither in the stomp band nor is the laser free.
    if (!CanStomp () && !CanShoot ()) {
      return RoverAttackType.NOTHING;
    }

    bool seePlayerTop = RoverSeePlayerTop ();
    bool seePlayerBottom = RoverSeePlayerBottom ();

    bool seePlayer = seePlayerTop || seePlayerBottom;

    // Rules out stomping while an explodable object is at the wall check.
    bool canStomp = CanStomp () && !wallCheck.IsTriggeredByExplodable ();

    // Candidates leave out the previous attack type, so a type is not listed twice in a row.
    System.Collections.ArrayList attackTypes = new System.Collections.ArrayList ();

    if (canStomp && prevAttackType != RoverAttackType.STOMP) {
      attackTypes.Add (RoverAttackType.STOMP);
    }

    if (seePlayer && prevAttackType != RoverAttackType.STOP_AND_SHOOT_FIX_ANGLE) {
      attackTypes.Add (RoverAttackType.STOP_AND_SHOOT_FIX_ANGLE);
    }

    if (seePlayer && prevAttackType != RoverAttackType.STOP_AND_SHOOT_INCREASE_ANGLE) {
      attackTypes.Add (RoverAttackType.STOP_AND_SHOOT_INCREASE_ANGLE);
    }

    if (seePlayer && prevAttackType != RoverAttackType.WALK_AND_SHOOT_FIX_ANGLE) {
      attackTypes.Add (RoverAttackType.WALK_AND_SHOOT_FIX_ANGLE);
    }

    if (seePlayer && prevAttackType != RoverAttackType.WALK_AND_SHOOT_INCREASE_ANGLE) {
      attackTypes.Add (RoverAttackType.WALK_AND_SHOOT_INCREASE_ANGLE);
    }

    if (attackTypes.Count == 0) {
      return RoverAttackType.NOTHING;
    }

    int count = attackTypes.Count;
    
    // Random.value can be 1.0, which gives index == count, so the next line clamps it. For
    // example, count 4 with value 0.6 gives index 2.
    int index = (int)(count * UnityEngine.Random.value);
    if (index >= count) {
      index = count - 1;
    }

    RoverAttackType attackType = (RoverAttackType)attackTypes [index];

    // With an explodable ahead, the sweeping attacks fall back to fixed-angle ones.
    if (attackType == RoverAttackType.STOP_AND_SHOOT_INCREASE_ANGLE && wallCheck.IsTriggeredByExplodable()) {
      attackType = RoverAttackType.STOP_AND_SHOOT_FIX_ANGLE;
    }

    if (attackType == RoverAttackType.WALK_AND_SHOOT_INCREASE_ANGLE && wallCheck.IsTriggeredByExplodable()) {
      attackType = RoverAttackType.WALK_AND_SHOOT_FIX_ANGLE;
    }

    // When stomping is allowed and the player is visible, there is a 50% chance the pick is
    // replaced by a stomp.
    if (seePlayer && prevAttackType != RoverAttackType.STOMP && canStomp && !wallCheck.IsTriggeredByExplodable() && UnityEngine.Random.value > 0.5f) {
      attackType = RoverAttackType.STOMP;
    }

    return attackType;
  }

  IEnumerator WaitWithPlayerPositionCheck(float seconds, float step) {
    // Runs ceil(seconds / step) ticks: 5 and 1 give 5 waits of 1 s. It ends early once the player
    // is seen behind the rover.
    for (int i = 0; i < seconds / step; ++i) {
      if (RoverSeePlayer ()) {
        if (IsLookingLeft () && IsPlayerToRight ()) {
          break;
        }
        else if (IsLookingRight () && IsPlayerToLeft ()) {
          break;
        }
      }

      yield return new WaitForSeconds (step);
    }
  }

  /// <summary>
  /// Every branch sets WALKING before it ends, so the AI resumes the chase.
  /// </summary>
  IEnumerator HandleShootState() {
    if (attackType == RoverAttackType.STOMP) {
      ReleaseArm ();
      StopWalking ();
      Stomp ();

      // Gives the stomp animation 1.2 s before walking resumes.
      yield return new WaitForSeconds (1.2f);

      state = RoverState.WALKING;

      yield return null;
    } else if (attackType == RoverAttackType.STOP_AND_SHOOT_FIX_ANGLE) {
      StopWalking ();
      yield return new WaitForSeconds (1f);

      // Animator speed 0 freezes the body pose while aiming.
      PauseAnimation ();

      bool shootPlayerBottomPoint = RoverSeePlayerBottom ();
      // Aims at the bottom point when it is visible, otherwise at the top point.
      PrepareToShoot (shootPlayerBottomPoint);
      // Shoot only arms the laser when neither the prepare nor the source object is active.
      if (CanShoot ()) {
        Shoot ();
      }

      yield return StartCoroutine (WaitWithPlayerPositionCheck(5f, 1f));

      StopShoot ();

      yield return new WaitForSeconds (0.5f);

      ReleaseArm ();
      ResumeAnimation();

      state = RoverState.WALKING;

      yield return null;
    } else if (attackType == RoverAttackType.WALK_AND_SHOOT_FIX_ANGLE) {
      // The animator is not paused here, so the rover keeps walking while it fires.
      if (groundCheck.IsTriggered () && !wallCheck.IsTriggered ()) {
        StartWalking ();
      }

      bool shootPlayerBottomPoint = RoverSeePlayerBottom ();
      PrepareToShoot (shootPlayerBottomPoint);
      if (CanShoot ()) {
        Shoot ();
      }

      yield return StartCoroutine (WaitWithPlayerPositionCheck(5f, 1f));

      StopShoot ();

      yield return new WaitForSeconds (0.5f);

      ReleaseArm ();

      state = RoverState.WALKING;

      yield return null;
    } else if (attackType == RoverAttackType.STOP_AND_SHOOT_INCREASE_ANGLE) {
      StopWalking ();
      yield return new WaitForSeconds (1f);

      PauseAnimation ();

      bool aimPlayerBottomPoint = RoverSeePlayerBottom ();

      PrepareToShoot (aimPlayerBottomPoint);
      if (CanShoot ()) {
        Shoot ();
      }

      // Up to 20 ticks of 0.25 s, which is 5 s. Each tick raises the arm target by 1.5 degrees in
      // slow mode, up to the 35 degree clamp.
      for (int i = 0; i < 20; i++) {
        if (RoverSeePlayer ()) {
          if (IsLookingLeft () && IsPlayerToRight ()) {
            break;
          }
          else if (IsLookingRight () && IsPlayerToLeft ()) {
            break;
          }
        }

        AddToAngles (angleIncreaseStep, 0);
        yield return new WaitForSeconds (0.25f);
      }

      StopShoot ();

      yield return new WaitForSeconds (0.5f);

      ReleaseArm ();
      ResumeAnimation();

      state = RoverState.WALKING;

      yield return null;
    } else if (attackType == RoverAttackType.WALK_AND_SHOOT_INCREASE_ANGLE) {
      if (groundCheck.IsTriggered () && !wallCheck.IsTriggered ()) {
        StartWalking ();
      }

      bool shootPlayerBottomPoint = RoverSeePlayerBottom ();
      PrepareToShoot (shootPlayerBottomPoint);
      if (CanShoot ()) {
        Shoot ();
      }

      for (int i = 0; i < 20; i++) {
        if (RoverSeePlayer ()) {
          if (IsLookingLeft () && IsPlayerToRight ()) {
            break;
          }
          else if (IsLookingRight () && IsPlayerToLeft ()) {
            break;
          }
        }

        AddToAngles (angleIncreaseStep, 0);
        yield return new WaitForSeconds (0.25f);
      }

      StopShoot ();

      yield return new WaitForSeconds (0.5f);

      ReleaseArm ();

      state = RoverState.WALKING;

      yield return null;
    }
  }

  IEnumerator HandleStompState() {
    // The state is set before the wait, so the AI walks again after 2 s.
    Stomp ();

    state = RoverState.WALKING;

    yield return new WaitForSeconds(2f);
  }

  IEnumerator HandleTurnState() {
    // With no entity or no health left, nothing changes and the AI keeps dispatching TURN each
    // frame.
    if (entity && entity.health > 0) {
      float startTime = Time.time;

      // Shows only the parent sprite for about 0.25 s, polling every 0.05 s.
      root.enabled = true;
      SetRoverPartsVisible(false);

      while (Time.time - startTime < 0.25f) {
        yield return new WaitForSeconds (0.05f);
      }
      
      // Flips the parent scale, then restores the parts and moves to the stored next state.
      if (lookLeftOnTurn) {
        TurnLeft ();
      } else {
        TurnRight ();
      }

      SetRoverPartsVisible(true);
      root.enabled = false;

      state = nextStateAfterTurn;
    }
    
    yield return null;
  }

  /// <summary>
  /// Green lines are clear and red lines are blocked; Debug.DrawLine draws only in the editor
  /// views.
  /// </summary>
  void DrawDebugLinecasts(bool seePlayerTop, bool seePlayerBottom) {
    Vector2 roverPos = GetRoverPosition ();
    Vector2 playerPosTop = GetPlayerTopPosition ();
    Vector2 playerPosBottom = GetPlayerBottomPosition ();
    Debug.DrawLine (roverPos, playerPosTop, seePlayerTop ? Color.green : Color.red);
    Debug.DrawLine (roverPos, playerPosBottom, seePlayerBottom ? Color.green : Color.red);
  }

  bool IsPlayerFitsIntoRecognizeBounds() {
    Vector2 playerPos = GetPlayerTopPosition ();
    Vector2 thisPos = GetRoverPosition ();

    // A square box test around the body point, using the player's top point.
    return Mathf.Abs (thisPos.x - playerPos.x) < distanceToRecognize && Mathf.Abs (thisPos.y - playerPos.y) < distanceToRecognize;
  }

  Vector2 GetRoverPosition() {
    // Fixed offset from the transform to the point that sight lines and distances are measured
    // from.
    float correctionX = -0.25f;
    float correctionY = 2.2f;

    float roverCenterX = transform.position.x + correctionX;
    float roverCenterY = transform.position.y + correctionY;

    return new Vector2 (roverCenterX, roverCenterY);
  }

  Vector2 GetPlayerBottomPosition() {
    // The bottom point sits 0.1 above the player's pivot.
    float correctionY = 0.1f;

    float playerX = player.transform.position.x;
    float playerY = player.transform.position.y + correctionY;

    return new Vector2 (playerX, playerY);
  }

  Vector2 GetPlayerTopPosition() {
    float playerX = player.transform.position.x;
    // The top point is at 85% of the player's sprite height.
    float playerY = player.transform.position.y + playerHeight * 0.85f;

    return new Vector2 (playerX, playerY);
  }

  SpriteRenderer GetRenderer(string objName) {
    return transform.Find(objName).GetComponent<SpriteRenderer>();
  }

  SpriteRenderer GetRenderer(GameObject child, string objName) {
    return child.transform.Find(objName).GetComponent<SpriteRenderer>();
  }

  void Stomp() {
    animator.SetTrigger (Objects.Rover.Animation.StompState);
  }

  void StartWalking() {
    animator.SetBool (Objects.Rover.Animation.WalkState, true);
  }

  void StopWalking() {
    animator.SetBool (Objects.Rover.Animation.WalkState, false);
  }

  bool IsPlayerToLeft() {
    // Both sides compare against the offset body x, so an equal x counts as neither left nor
    // right.
    return GetRoverPosition ().x > GetPlayerBottomPosition ().x;
  }

  bool IsPlayerToRight() {
    return GetRoverPosition ().x < GetPlayerBottomPosition ().x;
  }

  /// <summary>
  /// Only records the request; HandleTurnState does the flip on its next dispatch.
  /// </summary>
  void MoveToTurnState(bool toLeft, RoverState nextState) {
    lookLeftOnTurn = toLeft;
    state = RoverState.TURN;
    nextStateAfterTurn = nextState;
  }

  /// <summary>
  /// Mirrors the parent so the whole rover and its checks face left; lookLeft is kept in sync with
  /// the scale.
  /// </summary>
  void TurnLeft() {
    lookLeft = true;
    transform.parent.localScale = new Vector2 (-1f, 1f);
  }

  void TurnRight() {
    lookLeft = false;
    transform.parent.localScale = new Vector2 (1f, 1f);
  }

  bool IsLookingLeft() {
    return lookLeft;
  }

  bool IsLookingRight() {
    return !lookLeft;
  }

  bool RoverSeePlayerBottom() {
    Vector2 playerPos = GetPlayerBottomPosition ();
    Vector2 thisPos = GetRoverPosition ();

    // The player counts as seen when nothing on the collider or explodable layers lies between the
    // points.
    return Physics2D.LinecastNonAlloc (thisPos, playerPos, hitPointResults, collidersAndExplodableLayerMask) == 0;
  }

  bool RoverSeePlayerTop() {
    Vector2 playerPos = GetPlayerTopPosition ();
    Vector2 thisPos = GetRoverPosition ();

    return Physics2D.LinecastNonAlloc (thisPos, playerPos, hitPointResults, collidersAndExplodableLayerMask) == 0;
  }

  bool RoverSeePlayer() {
    return RoverSeePlayerBottom () || RoverSeePlayerTop ();
  }

  bool IsPlayerTooClose() {
    Vector2 roverPos = GetRoverPosition ();
    Vector2 playerPos = GetPlayerBottomPosition ();

    float distanceX = Mathf.Abs (roverPos.x - playerPos.x);
    float distanceY = roverPos.y - playerPos.y;

    // Example: a body y of 5 and a player bottom y of 2.8 give distanceY 2.2, which is inside 1.7
    // to 2.7; with distanceX 1 the result is true.
    return distanceX < 3f && distanceY > 1.7f && distanceY < 2.7f;
  }

  bool IsTouchingPlayer() {
    Vector2 roverPos = GetRoverPosition ();
    Vector2 playerPos = GetPlayerBottomPosition ();

    float distanceX = Mathf.Abs (roverPos.x - playerPos.x);
    float distanceY = roverPos.y - playerPos.y;

    // A wider box than the stomp band, which also accepts a player beside or slightly above the
    // body point.
    return distanceX < 2f && distanceY > -1f && distanceY < 4f;
  }

  bool CanStomp() {
    Vector2 roverPos = GetRoverPosition ();
    Vector2 playerPos = GetPlayerBottomPosition ();

    float distanceX = Mathf.Abs (roverPos.x - playerPos.x);
    float distanceY = roverPos.y - playerPos.y;

    // Same vertical band as IsPlayerTooClose, but the horizontal reach extends to the recognize
    // distance.
    return distanceX < distanceToRecognize && distanceY > 1.7f && distanceY < 2.7f;
  }

  IEnumerator ManageArmAndBlasterRotation() {
    // Sleeps 0.1 s once both angles are within 1 degree of their targets. Otherwise speed is
    // delta^0.8 times a factor, in degrees per second: a 90 degree arm delta in fast mode gives
    // about 36.6 * 24, roughly 880.
    while (gameObject) {
      float armAngleDelta = Mathf.Abs (armAngle - targetArmAngle);
      float blasterAngleDelta = Mathf.Abs (blasterAngle - targetBlasterAngle);

      if (armAngleDelta < 1f && blasterAngleDelta < 1f) {
        yield return new WaitForSeconds (0.1f);
      } else {
        float armAngleSpeed = Mathf.Pow(armAngleDelta, 0.8f) * (targetAngleSlowMode ? 7f : 24f);
        float blasterAngleSpeed = Mathf.Pow(blasterAngleDelta, 0.8f) * (targetAngleSlowMode ? 5f : 22f);

        if (armAngle < targetArmAngle) {
          armAngle += Time.deltaTime * armAngleSpeed;
        } else {
          armAngle -= Time.deltaTime * armAngleSpeed;
        }

        if (blasterAngle < targetBlasterAngle) {
          blasterAngle += Time.deltaTime * blasterAngleSpeed;
        } else {
          blasterAngle -= Time.deltaTime * blasterAngleSpeed;
        }

        handRight.transform.localRotation = Quaternion.AngleAxis (armAngle, rotationAxis);
        blaster.transform.localRotation = Quaternion.AngleAxis (blasterAngle, rotationAxis);

        yield return null;
      }
      yield return null;
    }

    yield return null;
  }

  /// <summary>
  /// Clamps the arm to -140..35 and the blaster to 0..90. For example, a target of 34 plus 1.5
  /// becomes 35.
  /// </summary>
  void SetArmAngles(float angleForArm, float angleForBlaster, bool slowMode) {
    targetArmAngle = angleForArm;
    targetBlasterAngle = angleForBlaster;
    targetAngleSlowMode = slowMode;

    if (targetArmAngle < -140f) {
      targetArmAngle = -140;
    } else if (targetArmAngle > 35f) {
      targetArmAngle = 35;
    }

    if (targetBlasterAngle < 0f) {
      targetBlasterAngle = 0;
    } else if (targetBlasterAngle > 90f) {
      targetBlasterAngle = 90;
    }
  }

  void AddToAngles(float deltaAngleArm, float deltaAngleBlaster) {
    // Builds on the targets, not the current angles, and always uses slow mode.
    SetArmAngles (targetArmAngle + deltaAngleArm, targetBlasterAngle + deltaAngleBlaster, true);
  }

  void ReleaseArm() {
    // Rest pose: the arm at its lower limit and the blaster at its upper limit.
    SetArmAngles (-140, 90, true);
  }

  void PauseAnimation() {
    animator.speed = 0f;
  }

  void ResumeAnimation() {
    animator.speed = 1f;
  }

  void PlayMoveArmSound() {
    // Half the calls return at once; the rest play at most once per 15 s.
    if (UnityEngine.Random.value > 0.5f) {
      return;
    }

    if (Time.time - lastMoveArmSoundTime > moveArmSoundInterval) {
      lastMoveArmSoundTime = Time.time;
      SoundManager.PlayOnce (Audio.ROVER_ARM_MOVE);
    }
  }

  void PrepareToShoot(bool bottomPoint) {
    // With the player in front, takes the unsigned angle to horizontal, negating the direction
    // when facing left because the parent is mirrored. Facing right with direction (4, -3) gives
    // 36.87, and a lower target makes it -36.87. Otherwise the arm is set level.
    if ((IsLookingLeft () && IsPlayerToLeft ()) || (IsLookingRight () && IsPlayerToRight ())) {
      Vector2 targetPos = bottomPoint ? GetPlayerBottomPosition () : GetPlayerTopPosition ();
      float roverY = GetRoverPosition ().y;
      float targetY = targetPos.y;
      Vector2 direction = targetPos - GetRoverPosition ();
      float angle = Vector2.Angle (IsLookingRight () ? direction : -direction, new Vector2(1, 0));
      SetArmAngles (roverY > targetY ? -angle : angle, 0, false);

      PlayMoveArmSound ();
    } else {
      SetArmAngles (0f, 0, false);
    }
  }

  bool CanShoot() {
    // True only while the laser is neither preparing nor firing.
    return !laserPrepare.gameObject.activeSelf && !laserSource.gameObject.activeSelf;
  }

  void Shoot() {
    if (laserPrepare.gameObject.activeSelf == false) {
      SoundManager.PlayOnce (Audio.ROVER_LASER_PREPARE);
    }
    laserPrepare.gameObject.SetActive (true);
  }

  void StopShoot() {
    laserPrepare.gameObject.SetActive (false);
    laserRay.StopShoot ();
  }

  public void FirePlasma() {
    StartCoroutine (FirePlasmaObject());
  }

  IEnumerator FirePlasmaObject() {
    SoundManager.PlayOnce (Audio.ROVER_PLASMA_SHOT);
    // The shot spawns SoundManager.AudioDelay seconds after its sound starts, at this transform,
    // facing the current direction.
    yield return new WaitForSeconds (SoundManager.AudioDelay);
    GameObject plasmaShot = Instantiate (plasma, transform.position, Quaternion.identity);
    plasmaShot.transform.localScale = new Vector2 (IsLookingLeft () ? -1f : 1f, 1f);
  }

  public void PlayStepSoundLeft() {
    // Left and right steps share a clip at different pitches.
    SoundManager.PlayOnceWithPitch (Audio.ROVER_STEP, 0.85f);
  }

  public void PlayStepSoundRight() {
    SoundManager.PlayOnceWithPitch (Audio.ROVER_STEP, 0.65f);
  }

  void OnCollisionEnter2D(Collision2D collision) {
    // Each player laser hit damages the entity and stores the laser's direction for the idle
    // handler.
    if (collision.gameObject.tag == "Player Laser") {
      entity.Hit (HitSource.PLAYER_LASER);
      hasPlayerLaserHit = true;
      playerLaserDirection = collision.gameObject.transform.localScale.x;
      if (trackHealth && entity.health <= 0) {
        trackHealth = false;
        Statistics.AddKilledEnemy ();
      }
    }
  }

  void OnDestroy() {
    // Stops the beam sound if it is still playing when the rover is removed.
    SoundManager.StopSound (Audio.ROVER_LASER_BEAM);
  }
}
