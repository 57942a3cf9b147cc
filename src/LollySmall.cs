/*
 * Drives a small enemy that reacts each frame to how far away the player is. It relaxes when the
 * player is far, turns to face a visible player within 9 units, and becomes fed up when a visible
 * player is within 4. Becoming fed up is one-way: it sets balloonFly, and after that the look,
 * relax and fed-up methods do nothing. From then on the balloon child rises and is destroyed, a
 * flash child switches on, and the animation freezes. A laser hit from beyond the look distance
 * makes it face the player for two seconds and pauses the distance logic meanwhile. The state
 * field drives bulb blinking at the end of each Update.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LollySmall : MonoBehaviour
{
    /// <summary>
    /// Seconds after becoming fed up at which animator speed is set to zero, freezing the
    /// animation.
    /// </summary>
    private readonly float fedUpAnimationStopDelay = 6f;
    /// <summary>
    /// Seconds after becoming fed up before the flash child is switched on, which happens only
    /// once.
    /// </summary>
    private readonly float transformFlashAnimationDelay = 4f;
    private readonly float shotStateTime = 2f; // secs
    private readonly float balloonTimeToLive = 15f; // seconds
    private readonly float maxBalloonSpeed = 4f;
    private readonly float distanceToLook = 9;
    private readonly float distanceToFedUp = 4;

    const int maxHitPoints = 10;

    private LollySmallState state;
    private float bulbTimeline = 0; // blink it in update
    private Player player;
    private GameObject balloon;
    private GameObject greenBulb;
    private GameObject redBulb;
    private GameObject transformFlash;
    private Animator animator;
    private float lollyHeight;
    private float playerHeight;
    private int collidersLayerMask;
    private int explodableLayerMask;
    private bool balloonFly;
    private float balloonFlySpeed;
    private float fedUpStateTimestamp;
    /// <summary>
    /// Both linecasts in LollySeePlayer reuse this buffer, and only their hit counts are compared.
    /// </summary>
    private readonly RaycastHit2D[] hitPointResults = new RaycastHit2D[maxHitPoints];
    /// <summary>
    /// Set by a distant laser hit. While it is true, Update only waits for shotStateTime to pass.
    /// </summary>
    private bool hasShot;
    private bool flashStarted;
    private float shotTimestamp;

    void Start()
    {
        state = LollySmallState.NORMAL;
        player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
        balloon = transform.Find(Objects.LollySmall.BalloonName).gameObject;
        greenBulb = transform.Find(Objects.LollySmall.GreenBulb).gameObject;
        redBulb = transform.Find(Objects.LollySmall.RedBulb).gameObject;
        transformFlash = transform.Find(Objects.LollySmall.TransformFlash).gameObject;
        animator = GetComponent<Animator>();
        playerHeight = player.GetComponent<SpriteRenderer>().bounds.extents.y*2;
        lollyHeight = this.GetComponent<SpriteRenderer>().bounds.extents.y*2;
        // Separate single-layer masks let the sight test run one linecast per layer.
        collidersLayerMask = 1 << UnityEngine.LayerMask.NameToLayer("Colliders");
        explodableLayerMask = 1 << UnityEngine.LayerMask.NameToLayer("Explodable");
        SetGreenBulbVisible(false);
        SetRedBulbVisible(false);
    }

    void Update()
    {
        var lollyX = this.gameObject.transform.position.x;
        // Both points sit at half sprite height above their pivots. For example, a 2-unit sprite
        // at y 0 gives y 1.
        var lollyY = this.gameObject.transform.position.y + lollyHeight / 2;
        var playerX = player.transform.position.x;
        var playerY = player.transform.position.y + playerHeight / 2;

        var deltaX = lollyX - playerX;
        var deltaY = lollyY - playerY;

        // While shot, all distance reactions and balloon handling are skipped. The shot flag can
        // only be set before becoming fed up, and FedUp only runs while it is clear, so a flying
        // balloon is never paused by it.
        if (hasShot)
        {
            HandleShotState();
        }
        else
        {
            // The fed-up square is checked first, so a player within 4 units never reaches the
            // look branch.
            if (Mathf.Abs(deltaX) < distanceToFedUp && Mathf.Abs(deltaY) < distanceToFedUp)
            {
                if (LollySeePlayer(lollyX, lollyY, playerX, playerY))
                {
                    FedUp();
                    
                    Debug.DrawLine(new Vector2(lollyX, lollyY), new Vector2(playerX, playerY), Color.red);
                }
                else
                {
                    Relax();
                }
            }
            else if (Mathf.Abs(deltaX) < distanceToLook && Mathf.Abs(deltaY) < distanceToLook)
            {
                if (LollySeePlayer(lollyX, lollyY, playerX, playerY))
                {
                    if (deltaX < 0) // player is at right
                    {
                        LookRight();
                    }
                    else // at left
                    {
                        LookLeft();
                    }

                    Debug.DrawLine(new Vector2(lollyX, lollyY), new Vector2(playerX, playerY), Color.yellow);
                }
                else
                {
                    Relax();
                }
            }
            else
            {
                Relax();
            }
            
            // Runs every frame after FedUp. The flash comes at 4 s and the freeze at 6 s, and the
            // balloon keeps rising until its 15 s lifetime ends.
            if (balloonFly)
            {
                HandleBalloonFly();

                // smoothly stop animation
                if (Time.time - fedUpStateTimestamp > fedUpAnimationStopDelay)
                {
                    animator.speed = 0;
                }

                //start flashing robot
                if (!flashStarted && Time.time - fedUpStateTimestamp > transformFlashAnimationDelay)
                {
                    flashStarted = true;
                    transformFlash.SetActive(true);
                }
            }
        }

        BlinkBulbs(state);
    }

    /// <summary>
    /// The parameter shadows the field. FEDUP blinks four times faster, with a 0.25 s cycle.
    /// </summary>
    private void BlinkBulbs(LollySmallState state)
    {
        if (state == LollySmallState.NORMAL)
        {
            bulbTimeline += Time.deltaTime;
            if (bulbTimeline > 1f)
            {
                bulbTimeline = 0;
            }
            SetGreenBulbVisible(bulbTimeline > 0.5f);
            SetRedBulbVisible(false);
        }
        else if (state == LollySmallState.LOOK)
        {
            bulbTimeline += Time.deltaTime;
            if (bulbTimeline > 1f)
            {
                bulbTimeline = 0;
            }
            SetGreenBulbVisible(bulbTimeline > 0.5f);
            SetRedBulbVisible(bulbTimeline <= 0.5f);
        }
        else if (state == LollySmallState.FEDUP)
        {
            bulbTimeline += Time.deltaTime*4;
            if (bulbTimeline > 1f)
            {
                bulbTimeline = 0;
            }
            SetGreenBulbVisible(false);
            SetRedBulbVisible(bulbTimeline > 0.5f);
        }
    }

    private void SetGreenBulbVisible(bool visible)
    {
        greenBulb.SetActive(visible);
    }

    private void SetRedBulbVisible(bool visible)
    {
        redBulb.SetActive(visible);
    }

    private void HandleShotState()
    {
        // After 2 seconds the shot reaction ends and the distance checks resume on the next frame.
        if (Time.time - shotTimestamp > shotStateTime)
        {
            hasShot = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only an object tagged Player Laser counts, and only before becoming fed up.
        if (collision != null && collision.gameObject && collision.gameObject.tag == "Player Laser" && !balloonFly)
        {
            var playerX = player.transform.position.x;
            var playerY = player.transform.position.y + playerHeight / 2;

            var deltaX = this.gameObject.transform.position.x - playerX;
            var deltaY = this.gameObject.transform.position.y - playerY;
            // Reacts only when the player is outside the look square on either axis. A hit from
            // closer is left to the distance logic in Update.
            if (Mathf.Abs(deltaX) > distanceToLook || Mathf.Abs(deltaY) > distanceToLook)
            {
                hasShot = true;
                shotTimestamp = Time.time;
                // Faces the player's side. For example, lolly at x 3 and player at x 10 turns
                // right.
                if (this.gameObject.transform.position.x < player.transform.position.x)
                {
                    LookRight();
                } else
                {
                    LookLeft();
                }
            }
        }
    }

    private void HandleBalloonFly()
    {
        // Unity's null check is also true once the balloon is destroyed, so the climb stops when
        // its lifetime ends.
        if (balloon != null)
        {
            var balloonPos = balloon.transform.position;
            balloon.transform.position = new Vector2(balloonPos.x, balloonPos.y + Time.deltaTime*balloonFlySpeed);
            // Speed starts at 0 and grows by 2 units per second each second, reaching the 4-unit
            // cap after 2 seconds.
            balloonFlySpeed += Time.deltaTime*2; // acceleration

            if (balloonFlySpeed > maxBalloonSpeed)
            {
                balloonFlySpeed = maxBalloonSpeed;
            }

            if (Time.time - fedUpStateTimestamp > balloonTimeToLive)
            {
                Destroy(balloon);
            }
        }
    }

    /// <summary>
    /// Sight needs both a clear Colliders line and a clear Explodable line. The second cast
    /// overwrites the shared buffer, and only the two counts are compared.
    /// </summary>
    private bool LollySeePlayer(float lollyX, float lollyY, float playerX, float playerY)
    {
        var lollyPoint = new Vector2(lollyX, lollyY);
        var playerPoint = new Vector2(playerX, playerY);

        var collidersOnTheWay = Physics2D.LinecastNonAlloc(lollyPoint, playerPoint, hitPointResults,
                collidersLayerMask);

        var explosivesOnTheWay = Physics2D.LinecastNonAlloc(lollyPoint, playerPoint, hitPointResults,
                explodableLayerMask);

        return collidersOnTheWay == 0 && explosivesOnTheWay == 0;
    }
    
    private void LookLeft()
    {
        if (!balloonFly)
        {
            animator.SetBool(Objects.LollySmall.Animation.LookLeftState, true);
            animator.SetBool(Objects.LollySmall.Animation.LookRightState, false);
            // Resetting the fed-up trigger clears any pending trigger, so it cannot fire later.
            animator.ResetTrigger(Objects.LollySmall.Animation.FedUpState);

            state = LollySmallState.LOOK;
        }
    }

    private void LookRight()
    {
        if (!balloonFly)
        {
            animator.SetBool(Objects.LollySmall.Animation.LookLeftState, false);
            animator.SetBool(Objects.LollySmall.Animation.LookRightState, true);
            animator.ResetTrigger(Objects.LollySmall.Animation.FedUpState);

            state = LollySmallState.LOOK;
        }
    }

    private void Relax()
    {
        if (!balloonFly)
        {
            animator.SetBool(Objects.LollySmall.Animation.LookLeftState, false);
            animator.SetBool(Objects.LollySmall.Animation.LookRightState, false);
            animator.ResetTrigger(Objects.LollySmall.Animation.FedUpState);

            state = LollySmallState.NORMAL;
        }
    }

    private void FedUp()
    {
        // Runs once. Afterwards balloonFly blocks every later look, relax and fed-up call, so the
        // state stays FEDUP.
        if (!balloonFly)
        {
            balloonFly = true;
            fedUpStateTimestamp = Time.time;
            animator.SetTrigger(Objects.LollySmall.Animation.FedUpState);
            
            state = LollySmallState.FEDUP;
        }
    }
}
