/*
 * Runs a 2D platformer player on a Rigidbody2D. Input methods set a target walk direction and
 * jump/fire flags. FixedUpdate sorts collider contact points to decide grounding and wall
 * blocking, then applies velocity and jump force. Update fires the laser at a fixed interval. A
 * coroutine started after a short hidden spawn delay drives the health state through NORMAL, HURT,
 * BLINK and DEAD; hits and trigger contacts change that state and report health and game over to
 * the GameManager. Once the finish trigger is entered, each physics step forces the player to walk
 * right.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animation))]
public class Player : MonoBehaviour {
  public Sprite hurtStateSprite;
  public GameObject whiteFlash;

  public float walkMaxSpeed = Objects.Player.MaxWalkSpeed;
  private const int maxContactPoints = 20;
  /// <summary>
  /// Reused buffer for GetContacts; at most 20 contacts are read per physics step, and any beyond
  /// that are not seen.
  /// </summary>
  private readonly ContactPoint2D[] points = new ContactPoint2D[maxContactPoints];
  private const float jumpForce = 1700f;
  private const float walkAnimationSpeedFactor = 55f;
  /// <summary>
  /// Tolerance in world units for treating a contact point as lying on an edge of the box collider.
  /// </summary>
  private const float pointsEpsilon = 0.005f;
  /// <summary>
  /// Amount walkDirection moves toward its target per physics step: from 0 to 1 it reaches 0.975
  /// after 13 steps, then snaps to 1 on the 14th.
  /// </summary>
  private const float walkSpeedStep = 0.075f;
  /// <summary>
  /// Window after a shot during which the idle animation is held on its first frame and nose
  /// picking is suppressed.
  /// </summary>
  private const float freezeIdleOnFireDelay = 0.15f;
  private const float nosePickDelay = 3f;
  private const float blinkPeriod = 0.15f;
  private const float blinkDuration = 2.9f;
  private const float hurtDuration = 0.5f;
  private const float initAppearTime = 0.25f;

  private GameManager gameManager;
  private Rigidbody2D body;
  private Animator animatior;
  private BoxCollider2D boxCollider;
  private LaserSource laserSource;
  private SpriteRenderer spriteRenderer;
  private int health = Objects.Player.MaxHealth;
  private PlayerHealthState healthState;
  private Material originalMaterial;
  private Material highlightMaterial;
  private float lastFireTimestamp;
  private float lastAnyActivityTimestamp;
  /// <summary>
  /// Set to -1, 0 or 1 by the input methods; walkDirection eases toward it in UpdateWalkDirection.
  /// </summary>
  private float targetWalkDirection;
  private float walkDirection;
  private float blinkTimestamp;
  private float hurtTimestamp;
  private bool lookLeft;
  /// <summary>
  /// Consumed in FixedUpdate, and cleared there when the player is not grounded, so a jump
  /// requested in the air is dropped.
  /// </summary>
  private bool hasJumpFlag;
  private bool hasFireFlag;
  private bool levelComplete;
  private bool gameOver;
  private Zoom zoom;

  private void Start() {
    lastAnyActivityTimestamp = Time.time;
    body = GetComponent<Rigidbody2D>();
    animatior = GetComponent<Animator>();
    boxCollider = transform.Find(Objects.Player.Collider).GetComponent<BoxCollider2D>();
    laserSource = transform.Find(Objects.Player.LaserSource).GetComponent<LaserSource>();
    gameManager = Objects.FindByName(Objects.GameManager.Name).GetComponent<GameManager>();
    spriteRenderer = GetComponent<SpriteRenderer>();
    originalMaterial = spriteRenderer.material;
    highlightMaterial = Resources.Load<Material>("Highlight");
    StartCoroutine(Init());
  }

  /// <summary>
  /// Keeps the collider disabled and the body frozen and hidden for 0.25 s, then spawns in BLINK,
  /// so only spikes can hurt the player at first.
  /// </summary>
  private IEnumerator Init() {
    SetFreezeAndHidden(true);
    yield return new WaitForSeconds(initAppearTime);
    SetFreezeAndHidden(false);
    SetHealthState(PlayerHealthState.BLINK);
    StartCoroutine(ManagePlayerHealthState());
  }

  public bool IsLookingLeft() {
    return lookLeft;
  }

  public void WalkRight() {
    if (healthState == PlayerHealthState.HURT || healthState == PlayerHealthState.DEAD) {
      return;
    }

    // Reversing resets the current speed to 0, so a turn ramps up from a standstill instead of
    // easing through the old direction (e.g. -0.6 becomes 0, then +0.075 per step).
    if (walkDirection < 0) {
      walkDirection = 0;
    }
    targetWalkDirection = 1;
  }

  public void WalkLeft() {
    if (healthState == PlayerHealthState.HURT || healthState == PlayerHealthState.DEAD) {
      return;
    }

    if (walkDirection > 0) {
      walkDirection = 0;
    }
    targetWalkDirection = -1;
  }

  /// <summary>
  /// Not gated by health state, so releasing input during HURT still clears the target.
  /// </summary>
  public void Stop() {
    targetWalkDirection = 0;
  }

  public void Jump() {
    if (healthState == PlayerHealthState.HURT || healthState == PlayerHealthState.DEAD) {
      return;
    }
    hasJumpFlag = true;
  }

  public void StartFire() {
    if (healthState == PlayerHealthState.HURT || healthState == PlayerHealthState.DEAD) {
      return;
    }
    hasFireFlag = true;
  }

  public void StopFire() {
    hasFireFlag = false;
  }

  /// <summary>
  /// Firing is checked per frame and stops once the level is complete.
  /// </summary>
  private void Update() {
    if (!levelComplete) {
      HandleFireFlag();
    }
  }

  /// <summary>
  /// Runs once per frame for as long as the object exists; DEAD ends the loop and leaves the
  /// renderer as it was.
  /// </summary>
  private IEnumerator ManagePlayerHealthState() {
    while (gameObject) {
      if (healthState == PlayerHealthState.NORMAL) {
        animatior.enabled = true;
        spriteRenderer.enabled = true;
      } else if (healthState == PlayerHealthState.HURT) {
        animatior.enabled = false;
        spriteRenderer.sprite = hurtStateSprite;
        // Visible in the second half of each 0.15 s period, that is while Time.time % 0.15 >
        // 0.075.
        spriteRenderer.enabled = Time.time % blinkPeriod > blinkPeriod / 2;
        // The highlight material shows only during the first 0.25 s of the 0.5 s hurt phase.
        if (Time.time - hurtTimestamp < 0.25f) {
          spriteRenderer.material = highlightMaterial;
        } else {
          spriteRenderer.material = originalMaterial;
        }

        // Total protection after a hit is 0.5 s HURT plus 2.9 s BLINK before returning to NORMAL.
        if (Time.time - hurtTimestamp > hurtDuration) {
          SetHealthState(PlayerHealthState.BLINK);
        }
      } else if (healthState == PlayerHealthState.BLINK) {
        animatior.enabled = true;
        spriteRenderer.enabled = Time.time % blinkPeriod > blinkPeriod / 2;
        spriteRenderer.material = originalMaterial;
        if (Time.time - blinkTimestamp > blinkDuration) {
          SetHealthState(PlayerHealthState.NORMAL);
        }
      } else if (healthState == PlayerHealthState.DEAD) {
        break;
      }
      yield return null;
    }
  }

  /// <summary>
  /// In BLINK only spikes count, and they kill; in HURT or DEAD every hit is ignored. The BLINK
  /// spike path reaches DEAD through Die, so the NORMAL branch below does not also run.
  /// </summary>
  public void Hit(HitSource source) {
    if (levelComplete) {
      return;
    }

    if (healthState == PlayerHealthState.BLINK && source == HitSource.SPIKES) {
      gameManager.OnHealthChanged(0);
      gameManager.OnGameOver();
      Die();
    }

    if (healthState == PlayerHealthState.NORMAL) {
      // Order matters: HURT is set first so hurtTimestamp starts; DecreaseHealth may then kill the
      // player, and HurtJump reads the lowered health to pick its sound.
      if (source == HitSource.TURRET || source == HitSource.EXPLOSION || source == HitSource.FALLING_BOX) {
        SetHealthState(PlayerHealthState.HURT);
        DecreaseHealth();
        HurtJump();
      } else if (source == HitSource.SPIKES) {
        gameManager.OnHealthChanged(0);
        gameManager.OnGameOver();
        Die();
      }
    }
  }

  private void SetHealthState(PlayerHealthState state) {
    healthState = state;
    if (state == PlayerHealthState.BLINK) {
      blinkTimestamp = Time.time;
    } else if (state == PlayerHealthState.HURT) {
      hurtTimestamp = Time.time;
    }
  }

  private void HandleFireFlag() {
    if (hasFireFlag && Time.time - lastFireTimestamp > Objects.Player.FireInterval) {
      lastFireTimestamp = Time.time;
      laserSource.GenerateBeam();
      // Pitch is random in the range 0.95 to 1.05.
      SoundManager.PlayOnceWithPitch(Audio.PLAYER_LASER, 0.95f + Random.value * 0.1f);
    }
  }

  private void ControlPlayerWithKeyboard() {
    // Left wins when both arrows are held; jump reacts only to the key press, while fire follows
    // the held key.
    if (Input.GetKey(KeyCode.LeftArrow)) {
      WalkLeft();
    } else if (Input.GetKey(KeyCode.RightArrow)) {
      WalkRight();
    } else {
      Stop();
    }

    if (Input.GetKeyDown(KeyCode.Space)) {
      Jump();
    }

    if (Input.GetKey(KeyCode.LeftControl)) {
      StartFire();
    } else {
      StopFire();
    }
  }

  /// <summary>
  /// Edges are measured from the collider transform's position plus or minus the half-size: with x
  /// = 2 and extents 0.5, a point is on the left edge when x ≤ 1.505.
  /// </summary>
  private bool IsLeftX(float x) {
    return x <= boxCollider.transform.position.x - boxCollider.bounds.extents.x + pointsEpsilon;
  }

  private bool IsMiddleX(float x) {
    return !IsLeftX(x) && !IsRightX(x);
  }

  private bool IsRightX(float x) {
    return x >= boxCollider.transform.position.x + boxCollider.bounds.extents.x - pointsEpsilon;
  }

  private bool IsBottomY(float y) {
    return y <= boxCollider.transform.position.y - boxCollider.bounds.extents.y + pointsEpsilon;
  }

  private bool IsMiddleY(float y) {
    return !IsBottomY(y) && !IsTopY(y);
  }

  private bool IsTopY(float y) {
    return y >= boxCollider.transform.position.y + boxCollider.bounds.extents.y - pointsEpsilon;
  }

  private void UpdateWalkDirection() {
    // Steps by walkSpeedStep until within one step of the target, then snaps to it, so the value
    // never overshoots.
    if (Mathf.Abs(walkDirection - targetWalkDirection) > walkSpeedStep) {
      if (walkDirection < targetWalkDirection) {
        walkDirection += walkSpeedStep;
      }
      if (walkDirection > targetWalkDirection) {
        walkDirection -= walkSpeedStep;
      }
    } else {
      walkDirection = targetWalkDirection;
    }
  }

  private void UpdateLaserSourcePosition(bool grounded) {
    if (grounded) {
      laserSource.transform.localPosition = Objects.Laser.PlayerSource.ForIdleState;
    } else {
      laserSource.transform.localPosition = Objects.Laser.PlayerSource.ForJumpState;
    }
  }

  private void UpdateNoseState(bool freezeIdleOnFire) {
    if (IsIdleState() && !freezeIdleOnFire) {
      // Nose picking starts after 3 s idle; any walking, jumping or recent shot resets the timer.
      if (Time.time - lastAnyActivityTimestamp > nosePickDelay) {
        animatior.SetBool(Objects.Player.Animation.NoseState, true);
      }
    } else {
      animatior.SetBool(Objects.Player.Animation.NoseState, false);
      lastAnyActivityTimestamp = Time.time;
    }
  }

  private bool IsIdleState() {
    return
      !animatior.GetBool(Objects.Player.Animation.JumpState) &&
      !animatior.GetBool(Objects.Player.Animation.WalkState);
  }

  private void UpdateColliderRadius(bool grounded) {
    // A rounded 0.05 edge while grounded, square corners in the air.
    boxCollider.edgeRadius = grounded ? 0.05f : 0f;
  }

  private void OnTriggerEnter2D(Collider2D collision) {
    // The finish check runs first so that levelComplete blocks damage from the same trigger event.
    CheckForLevelFinish(collision);
    CheckForHurt(collision);
  }

  private void CheckForLevelFinish(Collider2D collider) {
    if (!levelComplete && collider.gameObject.tag == "Level Finish") {
      levelComplete = true;
      gameManager.OnLevelFinished();
    }
  }

  private void CheckForHurt(Collider2D collision) {
    if (levelComplete) {
      return;
    }

    if (healthState == PlayerHealthState.NORMAL) {
      if (collision.gameObject.tag == "Single Hurt") {
        SetHealthState(PlayerHealthState.HURT);
        DecreaseHealth();
        HurtJump();
      } else if (collision.gameObject.tag == "Dead Hurt") {
        gameManager.OnHealthChanged(0);
        gameManager.OnGameOver();
        Die();
      }
    }
  }

  private void SetFreezeAndHidden(bool value) {
    boxCollider.enabled = !value;
    // Unfreezing still keeps rotation locked.
    body.constraints = value ? RigidbodyConstraints2D.FreezeAll : RigidbodyConstraints2D.FreezeRotation;
    spriteRenderer.enabled = !value;
  }

  private void Die() {
    // Several paths can call Die in one hit (DecreaseHealth, spikes, the Dead Hurt tag); the flag
    // makes the death count and effects happen once.
    if (gameOver) {
      return;
    }
    gameOver = true;
    Statistics.AddPlayerDeath();
    StartCoroutine(BangPlayer());
  }

  private void MakeWhiteFlash() {
    var spriteHeight = spriteRenderer.bounds.size.y;
    // The flash is placed half the sprite height above the transform position.
    var whiteFlashPosition = new Vector2(transform.position.x, transform.position.y + spriteHeight / 2);
    var whiteFlashScale = new Vector2(0.75f, 0.75f);
    var flashObject = Instantiate(whiteFlash, whiteFlashPosition, Quaternion.identity);
    flashObject.transform.localScale = whiteFlashScale;
  }

  /// <summary>
  /// Everything before the yield runs within Die's StartCoroutine call, so DEAD is set at once; the
  /// player is hidden and its collider disabled 0.2 s later.
  /// </summary>
  private IEnumerator BangPlayer() {
    MakeWhiteFlash();
    body.constraints = RigidbodyConstraints2D.FreezeAll;
    SetHealthState(PlayerHealthState.DEAD);
    yield return new WaitForSeconds(0.2f);
    SetFreezeAndHidden(true);
  }

  public void OnThunderCollected() {
    gameManager.OnAddScore();
  }

  private void HurtJump() {
    if (health > 0) {
      SoundManager.PlayOnce(Audio.PLAYER_HURT_LIGHT);
      // Knockback goes away from the facing side: looking left gives +7.5 in x, looking right
      // gives -7.5, with 20 upward either way. A fatal hit gets no knockback.
      body.velocity = new Vector2(lookLeft ? 7.5f : -7.5f, 20);
    } else {
      SoundManager.PlayOnce(Audio.PLAYER_HURT_HARD);
    }
  }

  private void DecreaseHealth() {
    // Reaching zero ends the game: with health 1 it drops to 0, reports 0, calls OnGameOver and
    // then Die.
    health--;
    if (health > 0) {
      gameManager.OnHealthChanged(health);
    } else {
      gameManager.OnHealthChanged(0);
      gameManager.OnGameOver();
      Die();
    }
  }

  /// <summary>
  /// Called every physics step after finishing; it overrides any hurt or blink visuals and keeps
  /// the player walking right.
  /// </summary>
  private void RunAway() {
    healthState = PlayerHealthState.NORMAL;
    animatior.enabled = true;
    spriteRenderer.enabled = true;
    spriteRenderer.material = originalMaterial;
    WalkRight();
  }

  private void FixedUpdate() {
    if (levelComplete) {
      RunAway();
    }

    UpdateWalkDirection();

    // GetContacts returns how many entries of points were filled; only that many are read below.
    var contactsCount = boxCollider.GetContacts(points);

    bool hasLeft = false;
    bool hasRight = false;
    bool hasLeftBottom = false;
    bool hasMiddleBottom = false;
    bool hasRightBottom = false;
    bool atOnePoint = true;
    var leftBottomPoint = Vector2.zero;
    var rightBottomPoint = Vector2.zero;
    var middleBottomPoint = Vector2.zero;

    for (var i = 0; i < contactsCount; i++) {
      var x = points[i].point.x;
      var y = points[i].point.y;

      var color = Color.green;
      // Bottom contacts are sorted into the left corner, the right corner or the middle; other
      // contacts on a side mark a wall on that side.
      if (IsBottomY(y)) {
        color = Color.yellow;
        if (IsLeftX(x)) {
          hasLeftBottom = true;
          leftBottomPoint = new Vector2(x, y);
        } else if (IsRightX(x)) {
          hasRightBottom = true;
          rightBottomPoint = new Vector2(x, y);
        } else {
          hasMiddleBottom = true;
          middleBottomPoint = new Vector2(x, y);
        }
      } else  {
        if (IsLeftX(x)) {
          hasLeft = true;
        } else if (IsRightX(x)) {
          hasRight = true;
        }
      }

      // atOnePoint stays true only while each contact lies within 0.01 of the one before it; with
      // a single contact it stays true.
      if (atOnePoint && contactsCount > 1 && i > 0) {
        var p1 = points[i - 1].point;
        var p2 = points[i].point;
        if (Vector2.Distance(p1, p2) > 0.01f) {
          atOnePoint = false;
        }
      }

      Debug.DrawLine(new Vector2(x - 0.07f, y - 0.07f), new Vector2(x + 0.07f, y + 0.07f), color);
      Debug.DrawLine(new Vector2(x - 0.07f, y + 0.07f), new Vector2(x + 0.07f, y - 0.07f), color);
    }

    // This reduces to a middle contact, or both corners. A lone corner contact counts only when
    // all contacts coincide, which covers balancing on a ledge tip by one point.
    var grounded = hasLeftBottom && hasMiddleBottom || hasMiddleBottom && hasRightBottom || hasLeftBottom && hasRightBottom || hasMiddleBottom;
    if (hasLeftBottom || hasRightBottom) {
      if (atOnePoint) {
        grounded = true;
      }
    }
    if (!grounded) {
      hasJumpFlag = false;
    }

    if (contactsCount == 0) {
      atOnePoint = false;
    }

    // Touching a wall on the side of motion zeroes walkDirection, so the player does not push into
    // it and easing restarts from 0.
    if (hasRight && walkDirection > 0 || hasLeft && walkDirection < 0) {
      walkDirection = 0;
    }

    animatior.SetBool(Objects.Player.Animation.JumpState, !grounded);
    // During HURT the knockback velocity is left to physics.
    if (healthState != PlayerHealthState.HURT) {
      body.velocity = new Vector2(walkDirection * walkMaxSpeed, body.velocity.y);
    }
    body.transform.localScale = new Vector2(lookLeft ? -1 : 1, 1);
    // Animation speed is the squared x speed over 55, with a floor of 1: at speed 10 that gives
    // 100 / 55 ≈ 1.82.
    var sqrVelocity = Mathf.Pow(body.velocity.x, 2f);
    if (sqrVelocity > float.Epsilon) {
      var animationSpeed = sqrVelocity / walkAnimationSpeedFactor;
      animatior.SetBool(Objects.Player.Animation.WalkState, true);
      animatior.speed = animationSpeed < 1f ? 1f : animationSpeed;

      if (healthState != PlayerHealthState.HURT) {
        // Facing changes only while moving; Mathf.Sign(0) is 1, so sliding with zero walkDirection
        // faces right.
        lookLeft = Mathf.Sign(walkDirection) < 0f;
      }
    } else {
      animatior.SetBool(Objects.Player.Animation.WalkState, false);
      animatior.speed = 1f;
    }

    var freezeIdleOnFire = Time.time - lastFireTimestamp < freezeIdleOnFireDelay;
    UpdateNoseState(freezeIdleOnFire);
    UpdateLaserSourcePosition(grounded);
    UpdateColliderRadius(grounded);

    // Standing idle right after a shot holds the current state's first frame at speed 0.
    if (!animatior.GetBool(Objects.Player.Animation.WalkState) &&
        !animatior.GetBool(Objects.Player.Animation.JumpState) &&
        freezeIdleOnFire) {
          animatior.speed = 0f;
          animatior.Play(string.Empty, 0, 0);
    }

    // Jump force is applied once per request and only if the flag survived the grounding check
    // above.
    if (hasJumpFlag) {
      hasJumpFlag = false;
      body.AddForce(new Vector2(0f, jumpForce));
      SoundManager.PlayOnce(Audio.PLAYER_JUMP);
    }
  }

  public void SetCameraZoom(Zoom cameraZoom) {
    this.zoom = cameraZoom;
  }

  public Zoom RequiredCameraZoom() {
    return zoom;
  }
}
