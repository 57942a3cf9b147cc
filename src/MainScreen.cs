/*
 * Runs the main menu's entrance. Awake sets the TransitionManager's fade flag before that
 * component's Start reads it. Start finds the title, author, four buttons and player image by
 * name, then either prepares the intro or places everything at rest. With
 * MainScreenArguments.showInitialAnimation set, the title and author slide in, Update bounces the
 * buttons in one after another, and the player falls onto the Play button, which dips under it.
 * Either way the player then rests on the Play button and loops an idle animation, with positions
 * based on the size cached by SetPlayerSprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainScreen : MonoBehaviour
{

    private readonly String CanvasName = "Canvas";
    private readonly String StatsButtonName = "Stats Button";
    private readonly String CreditsButtonName = "Credits Button";
    private readonly String SettingsButtonName = "Settings Button";
    private readonly String PlayButtonName = "Play Button";
    private readonly String TitleTextName = "Title";
    private readonly String AuthorTextName = "Author";
    private readonly String PlayerName = "Player";

    /// <summary>
    /// Horizontal start offsets, in local position units, from which the title and author slide to
    /// x = 0.
    /// </summary>
    private readonly float titleStartX = 1910;
    private readonly float authorStartX = -1460;

    private readonly float bounceInterval = 0.35f;

    public TransitionManager transitionManager;
    public Sprite playerFallSprite;
    public Sprite playerNoseSprite1;
    public Sprite playerNoseSprite2;
    public Sprite playerReleaseSprite1;
    public Sprite playerReleaseSprite2;

    private Canvas canvas;
    private GameObject title;
    private GameObject author;
    private GameObject settingsButton;
    private GameObject creditsButton;
    private GameObject statsButton;
    private GameObject playButton;
    private Image playerImage;

    private bool passedSettings;
    private bool passedStats;
    private bool passedCredits;
    private bool passedPlay;
    private float startTime;

    /// <summary>
    /// Player sprite size after the 1.15 scale and the canvas scale factor, in the units of
    /// transform.position; refreshed on every sprite change.
    /// </summary>
    private float playerWidth;
    private float playerHeight;

    // Use this for initialization
    void Awake()
    {
        Debug.unityLogger.logEnabled = Debug.isDebugBuild; // Disable logging in release build
        AnalyticsManager.EnterMainScreen();
        // Unity calls Awake on the scene's objects before any Start, so TransitionManager.Start
        // sees this value when it decides whether to fade in.
        transitionManager.showEnteringShadow = MainScreenArguments.showInitialShadow; // Setup shadow appearance on enter
    }

    // Use this for initialization
    void Start()
    {
        // Get references to objects
        canvas = Objects.FindByName(CanvasName).GetComponent<Canvas>();
        title = Objects.FindByName(TitleTextName).gameObject;
        author = Objects.FindByName(AuthorTextName).gameObject;
        settingsButton = Objects.FindByName(SettingsButtonName).gameObject;
        creditsButton = Objects.FindByName(CreditsButtonName).gameObject;
        statsButton = Objects.FindByName(StatsButtonName).gameObject;
        playButton = Objects.FindByName(PlayButtonName).gameObject;
        playerImage = Objects.FindByName(PlayerName).GetComponent<Image>();

        // Set initial state
        float scale = MainScreenArguments.showInitialAnimation ? 0 : 1;
        settingsButton.transform.localScale = new Vector2(scale, scale);
        creditsButton.transform.localScale = new Vector2(scale, scale);
        statsButton.transform.localScale = new Vector2(scale, scale);
        playButton.transform.localScale = new Vector2(scale, scale);
        startTime = Time.time;

        if (MainScreenArguments.showInitialAnimation)
        {
            StartCoroutine(MoveTitleAndAuthor());
        } else
        {
            // Without the intro, the title and author skip the slide and sit at x = 0, keeping
            // their vertical positions.
            float titleY = title.transform.localPosition.y;
            float authorY = author.transform.localPosition.y;
            title.transform.localPosition = new Vector2(0, titleY);
            author.transform.localPosition = new Vector2(0, authorY);
        }

        StartCoroutine(PlayerComeIn());

        // Start melody
        SoundManager.PlayMusic(Audio.MUSIC_MENU);
    }

    // Update is called once per frame
    void Update()
    {
        // Buttons entrance animation: perform while not all buttons appeared
        if (MainScreenArguments.showInitialAnimation)
        {
            UpdateButtonsBounceAnimation();
        }
    }

    /// <summary>
    /// Starts the Settings bounce on the first Update, then Credits, Stats and Play once more than
    /// 0.35, 0.7 and 1.05 seconds have passed since Start; after all four, the calls do nothing.
    /// </summary>
    private void UpdateButtonsBounceAnimation()
    {
        if (!passedSettings)
        {
            passedSettings = true;
            StartCoroutine(BounceButton(settingsButton));
        }
        if (!passedCredits && Time.time - startTime > bounceInterval)
        {
            passedCredits = true;
            StartCoroutine(BounceButton(creditsButton));
        }
        if (!passedStats && Time.time - startTime > bounceInterval * 2)
        {
            passedStats = true;
            StartCoroutine(BounceButton(statsButton));
        }
        if (!passedPlay && Time.time - startTime > bounceInterval * 3)
        {
            passedPlay = true;
            StartCoroutine(BounceButton(playButton));
        }
    }

    private void UpdatePlayerBounds()
    {
        Rect rect = playerImage.GetComponent<RectTransform>().rect;
        float scale = playerImage.transform.localScale.x;
        // E.g. a sprite 100 units wide at the 1.15 scale on a canvas with scale factor 2 gives a
        // playerWidth of 230.
        playerWidth = playerImage.sprite.rect.width * scale * canvas.scaleFactor;
        playerHeight = playerImage.sprite.rect.height * scale * canvas.scaleFactor;
    }

    private IEnumerator PlayerComeIn()
    {
        // Fall
        SetPlayerSprite(playerFallSprite);
        float speed = 0; // pixes per second
        float acceleration = 3000;
        float playerX = playerImage.transform.position.x;
        float playButtonHeight = playButton.GetComponent<RectTransform>().rect.height * canvas.scaleFactor; 
        // Rest height for the player's centre: half the player above the button's top edge,
        // lowered by 1/17 of the button height so the player sits slightly into the button.
        // playerHeight is already set because SetPlayerSprite ran above.
        float playerEndY = playButton.transform.position.y + playButtonHeight / 2 + playerHeight / 2 - playButtonHeight / 17;
        if (MainScreenArguments.showInitialAnimation)
        {
            yield return new WaitForSeconds(1);

            SoundManager.PlayOnceWithPitch(Audio.PLAYER_FALL_SWISH, 1.5f);
            for (;;)
            {
                float y = playerImage.transform.position.y;
                // Position moves by the previous frame's speed before speed grows by 3000 per
                // second, so the drop speeds up every frame until the player reaches or passes
                // playerEndY.
                y -= Time.deltaTime * speed;
                speed += Time.deltaTime * acceleration;
                playerImage.transform.position = new Vector2(playerX, y);

                if (y <= playerEndY)
                {
                    break;
                }

                yield return null;
            }

            // Hit the Play button
            SetPlayerSprite(playerReleaseSprite1);
            SoundManager.PlayOnce(Audio.PLAYER_JUMP);
            // Shifts the player left by 15.6% of its width for the release sprite. The branch
            // without the intro applies the same shift below, so both paths end at the same x.
            playerX -= playerWidth * 0.156f;
            playerImage.transform.position = new Vector2(playerX, playerEndY);

            float playButtonPosX = playButton.transform.position.x;
            float playButtonPosY = playButton.transform.position.y;
            float angle = 0;
            // The button dips by up to 40 units along a half sine as angle runs from 0 to pi at 15
            // per second, about 0.21 seconds. The player moves by the same offset so it rides the
            // button.
            while (angle < Mathf.PI)
            {
                float y = playButtonPosY - Mathf.Sin(angle) * 40;
                playButton.transform.position = new Vector2(playButtonPosX, y);
                playerImage.transform.position = new Vector2(playerX, playerEndY - (playButtonPosY - y));
                angle += Time.deltaTime * 15;
                yield return null;
            }
            playButton.transform.position = new Vector2(playButtonPosX, playButtonPosY);
        }

        // Set ready-to-roll static pose for player
        SetPlayerSprite(playerReleaseSprite1);
        if (!MainScreenArguments.showInitialAnimation)
        {
            playerX -= playerWidth * 0.156f; // Visual fix for pos
        }
        playerImage.transform.position = new Vector2(playerX, playerEndY);

        // Start animation loop
        while (playerImage)
        {
            SetPlayerSprite(playerReleaseSprite1);
            playerImage.transform.position = new Vector2(playerX, playerEndY);
            yield return new WaitForSeconds(3);

            SetPlayerSprite(playerReleaseSprite2);
            playerImage.transform.position = new Vector2(playerX + playerWidth * 0.048f, playerEndY);
            yield return new WaitForSeconds(0.1f);

            playerImage.transform.position = new Vector2(playerX, playerEndY);
            for (int i = 0; i < 4; i++)
            {
                SetPlayerSprite(playerNoseSprite1);
                yield return new WaitForSeconds(0.25f);

                SetPlayerSprite(playerNoseSprite2);
                yield return new WaitForSeconds(0.25f);
            }

            SetPlayerSprite(playerReleaseSprite2);
            playerImage.transform.position = new Vector2(playerX + playerWidth * 0.048f, playerEndY);
            yield return new WaitForSeconds(0.1f);
        } 
    }

    private void SetPlayerSprite(Sprite sprite)
    {
        playerImage.sprite = sprite;
        // SetNativeSize resizes the rect to the new sprite before the fixed 1.15 scale is set
        // again, so UpdatePlayerBounds must run after it to keep playerWidth and playerHeight
        // current.
        playerImage.SetNativeSize();
        playerImage.transform.localScale = new Vector2(1.15f, 1.15f);
        UpdatePlayerBounds();
    }

    /// <summary>
    /// Grows the button along sin(5t) times 1.3, overshooting to 1.3 at about 0.31 s. It stops once
    /// the scale falls back below 1 past the peak, at about 0.45 s, then snaps the scale to exactly
    /// 1.
    /// </summary>
    private IEnumerator BounceButton(GameObject button)
    {
        float scale = 0;
        float time = 0;
        float maxScale = 1.3f;
        for (;;)
        {
            float angle = time * 5;
            scale = Mathf.Sin(angle) * maxScale;
            time += Time.deltaTime;

            // End check
            if (angle > Mathf.PI * 0.5f && scale < 1)
            {
                break;
            }

            button.transform.localScale = new Vector2(scale, scale);
            yield return null;
        }
        button.transform.localScale = new Vector2(1, 1);
    }

    /// <summary>
    /// Slides the title and author in over 1.5 seconds with a quartic ease-out: at 0.75 s, k is 0.5
    /// and value is 0.0625, so the title sits at x 1910 × 0.0625 ≈ 119. The end positions are set
    /// after the loop because it stops before time reaches the duration.
    /// </summary>
    private IEnumerator MoveTitleAndAuthor() {
        float titleY = title.transform.localPosition.y;
        float authorY = author.transform.localPosition.y;
        float duration = 1.5f;

        float time = 0;
        while (time < duration) 
        {
            float k = 1 - time / duration;
            float value = Mathf.Pow(k, 4);

            title.transform.localPosition = new Vector2(titleStartX * value, titleY);
            author.transform.localPosition = new Vector2(authorStartX * value, authorY);
        
            time += Time.deltaTime;
            yield return null;
        }

        title.transform.localPosition = new Vector2(0, titleY);
        author.transform.localPosition = new Vector2(0, authorY);
    }

    public void OnEscapeClicked()
    {
        transitionManager.ToggleGameQuitDialog();
    }
}
