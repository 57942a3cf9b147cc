using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections;

// Main class for the gameplay scene.
public class GameManager : MonoBehaviour
{
    // Inspector properties
    public AdsNonRewarded adsNonRewarded;
    public TransitionManager transitionManager;
    public GameObject[] uiElements; // to hide during pause state
    public GameObject backButton; // back to level chooser from pause state
    public GameObject resumeButton; // resume game from pause state
    public GameObject settingsButton; // resume game from settings from pause state
    public GameObject pauseStatePanel;
    public GameObject completeLevelPanel; // to enable when level is complete
    public GameObject keysPanel;
    public GameObject statusPanel;

    // earthquake instance
    static Earthquake earthquake;

    // door keys instance
    static DoorKeyManager doorKeyManager;

    /// <summary>
    /// These names must match scene objects exactly, because lookups by name are not null-checked
    /// before use.
    /// </summary>
    private readonly string[]healthIconNames = { "Health 1", "Health 2", "Health 3" };
    private readonly string scoreValueTextName = "Score Value";
    private readonly string scorePanelName = "Score Panel";
    private readonly string greenKeyImage = "Green Key";
    private readonly string pinkKeyImage = "Pink Key";
    private readonly string yellowKeyImage = "Yellow Key";
    private readonly string walkPanelName = "Walk Buttons Panel";
    private readonly string actionPanelName = "Action Panel";
    private readonly string completeBackButtonName = "Back Button";
    private readonly string completeNextButtonName = "Next Button";
    private readonly string completeMessageTextName = "Message Text";
    private readonly string completeScoreTextName = "Score Text";
    private readonly string completeEnemiesTextName = "Enemies Text";
    private readonly string completeTimeTextName = "Time Text";
    private readonly float bounceAnimationDuration = 0.15f;

    // alpha the shadow fades in to behind the level summary
    private readonly float shadowTargetAlpha = 0.5f;

    // fade out speed for shadow in pause state
    private readonly float shadowFadeOutSpeed = 0.75f;

    private GameObject[] healthIcons;

    private Text scoreText;
    private RectTransform scorePanelRect;
    private Vector2 scorePanelSize;
    private RectTransform walkPanel;
    private RectTransform actionPanel;
    private AdsBanner banner;
    private int currHealth;
    private int prevHealth;
    private int currScore;
    private int prevScore;
    private int initialEnemiesKilled;
    private float totalTime;
    private bool bounceAnimation;
    private bool gamePaused;
    private bool levelComplete;
    private bool nextLevelTapped;

    private void Awake()
    {
        walkPanel = transform.Find(walkPanelName).GetComponent<RectTransform>();
        actionPanel = transform.Find(actionPanelName).GetComponent<RectTransform>();

        // create earthquake instance
        earthquake = new Earthquake();

        // create door keys instance
        doorKeyManager = new DoorKeyManager(
            Objects.FindByName(greenKeyImage).GetComponent<Image>(),
            Objects.FindByName(pinkKeyImage).GetComponent<Image>(),
            Objects.FindByName(yellowKeyImage).GetComponent<Image>());

        // analytics
        World world = LevelArguments.world;
        int levelIndex = LevelArguments.levelIndex;
        AnalyticsManager.EnterLevelScreen(world, levelIndex);
        AnalyticsManager.LevelStart(world, levelIndex);
    }

    private void Start()
    {
        currHealth = Objects.Player.MaxHealth;
        prevHealth = Objects.Player.MaxHealth;
        // The kill count at level start is kept as a baseline, so the summary shows only the
        // enemies killed in this level.
        initialEnemiesKilled = Statistics.GetEnemiesKilled();
        scoreText = Objects.FindByName(scoreValueTextName).GetComponent<Text>();
        scorePanelRect = Objects.FindByName(scorePanelName).GetComponent<RectTransform>();
        // This is captured once as the rest size. The bounce always resets to it, so it must be
        // read before any bounce can start.
        scorePanelSize = scorePanelRect.sizeDelta;
        // Exactly three health icons are expected, one for each name above.
        healthIcons = new GameObject[3];
        healthIcons[0] = Objects.FindByName(healthIconNames[0]).gameObject;
        healthIcons[1] = Objects.FindByName(healthIconNames[1]).gameObject;
        healthIcons[2] = Objects.FindByName(healthIconNames[2]).gameObject;

        // configure sound manager
        SoundManager.SetSoundOn(GameOptions.IsSoundOn());
        SoundManager.SetMusicOn(GameOptions.IsMusicOn());

        // start level music
        SoundManager.PlayMusic(Audio.MUSIC_LEVEL);

        // subscribe to scene unloaded event to continue level playing when
        // settings screen is closed
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        // update joystick configuration
        UpdateJoystickConfiguration();

        // update banner
        GameObject adsBanner = Objects.FindByName(Objects.Ads.BannerName);
        if (adsBanner)
        {
            banner = adsBanner.GetComponent<AdsBanner>();
            // fully hide it since BANNER workaround doesn't work properly
            banner.Hide();
            // The banner is hidden at once and then again repeatedly by the coroutine.
            StartCoroutine(AdsBannerWorkaround());
        }
        else
        {
            Debug.LogWarning("ADS banner object not found. Silently ignoring NPE");
        }
    }

    // unsubscribe when the level is left, so no handler of a destroyed manager stays on the static event
    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    // This is necessary since UA Ads plugin doesn't display banner for the first
    // time in UNIT_CREATED state and remains invisible forever.
    private IEnumerator AdsBannerWorkaround()
    {
        int steps = 15;
        for (int i = 1; i <= steps; i++)
        {
            Debug.LogFormat("[ADS] Hide banner workaround: {0}/{1}", i, steps);
            // Stop hiding if game was paused (by system)
            if (!gamePaused)
            {
                banner.Hide();
            }
            // WaitForSeconds uses scaled time, so while the game is paused this loop stalls and
            // continues after resume. The 15 steps hide the banner about once per second of play.
            yield return new WaitForSeconds(1.0f);
        }
    }

    private void UpdateJoystickConfiguration()
    {
        bool isLeftHanded = GameOptions.IsUsingLeftHandedJoystick();
        SetJoystickLeftHanded(isLeftHanded);
    }

    private void SetJoystickLeftHanded(bool leftHanded)
    {
        // sizeDelta is in canvas units. It is multiplied by the canvas scale factor to compare
        // with Screen.width in pixels. For example, a width of 300 at scale 2 spans 600 px, so its
        // centre sits 300 px from the edge.
        float scaleFactor = GetComponent<Canvas>().scaleFactor;
        float actionPanelVerticalPos = actionPanel.transform.position.y;
        float actionPanelWidth = actionPanel.sizeDelta.x * scaleFactor;
        float walkPanelVerticalPos = walkPanel.transform.position.y;
        float walkPanelWidth = walkPanel.sizeDelta.x * scaleFactor;
        // Only the x position changes. Each panel keeps its current vertical position.
        if (leftHanded)
        {
            // walk panel on the left; actions panel on the right
            walkPanel.transform.position = new Vector2(walkPanelWidth / 2, walkPanelVerticalPos);
            actionPanel.transform.position = new Vector2(Screen.width - actionPanelWidth / 2, actionPanelVerticalPos);
        }
        else
        {
            // actions panel on the left; walk panel on the right
            actionPanel.transform.position = new Vector2(actionPanelWidth / 2, actionPanelVerticalPos);
            walkPanel.transform.position = new Vector2(Screen.width - walkPanelWidth / 2, walkPanelVerticalPos);
        }
    }

    // Invoked when last scene is unloaded (should be settings scene)
    private void OnSceneUnloaded(Scene scene)
    {
        // Without a transition manager, unloaded scenes are ignored.
        if (transitionManager)
        {
            // only top scene can call this method
            // check current scene is settings screen
            // enter animation need to be played and ESC key should be accepted
            string settingsScreen = ScreensCollection.SettingsScreen.name;
            // Only closing the settings screen replays the enter animation and re-enables the ESC
            // key; other unloaded scenes are ignored.
            if (scene.name.Equals(settingsScreen))
            {
                transitionManager.ShowEnterScreenAnimation();
                transitionManager.SetEscKeyIgnored(false);
            }
        }
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so while paused (timeScale 0) nothing is added and the summary
        // time excludes the pause. The earthquake also does not relax then.
        totalTime += Time.deltaTime;
        // The earthquake relaxes at three quarters of elapsed time, so 1 second of play relaxes it
        // by 0.75.
        earthquake.Relax(Time.deltaTime * 0.75f);
        ManageHealthStatus();
        ManageScore();
    }

    private void ManageHealthStatus()
    {
        // Icons are refreshed only when health changed since the last frame. prevHealth starts at
        // max health, so nothing is touched until the first change.
        if (currHealth != prevHealth)
        {
            // update health images state
            for (int i = 0; i < healthIcons.Length; i++)
            {
                // Icon i stays visible while health exceeds i. For example, health 2 shows icons 0
                // and 1 and hides icon 2. Health of 0 or below hides all icons, and health above 3
                // shows all three.
                healthIcons[i].SetActive(currHealth > i);
            }
        }
        prevHealth = currHealth;
    }

    private void ManageScore()
    {
        if (currScore != prevScore)
        {
            scoreText.text = "" + currScore;
            // Only one bounce runs at a time. Score changes during a bounce still update the text
            // but do not restart or stack the animation.
            if (!bounceAnimation)
            {
                // start bounce animation
                bounceAnimation = true;
                StartCoroutine(ScorePanelBounce());
            }
        }
        prevScore = currScore;
    }

    private IEnumerator ScorePanelBounce()
    {
        float time = 0;
        while (time < bounceAnimationDuration)
        {
            time += Time.deltaTime;
            // Clamping makes the last frame land exactly on sin(PI) = 0, so the panel never
            // overshoots past its base height.
            if (time > bounceAnimationDuration)
            {
                time = bounceAnimationDuration;
            }

            // The sine runs from 0 to PI over the animation, so the panel grows by up to 40 units
            // and shrinks back. With a duration of 0.15 s, at time 0.075 s the height is base +
            // 40.
            float height = scorePanelSize.y + Mathf.Sin(time * Mathf.PI / bounceAnimationDuration) * 40;
            scorePanelRect.sizeDelta = new Vector2(scorePanelSize.x, height);
            // keep going
            yield return null;
        }

        // reset scale
        scorePanelRect.sizeDelta = scorePanelSize;

        bounceAnimation = false;
    }

    // Return earthquake instance
    public static Earthquake GetEarthquake()
    {
        return earthquake;
    }

    public static DoorKeyManager GetDoorKeyManager()
    {
        return doorKeyManager;
    }

    // Pauses game
    public void PauseGame()
    {
        // Pausing is blocked after the finish door so the summary sequence cannot be frozen
        // midway.
        if (levelComplete)
        {
            // do nothing
            return;
        }

        Time.timeScale = 0;
        gamePaused = true;
        // show banner when paused
        if (banner)
        {
            banner.Show();
        }
        UpdateUI();
    }

    // Resumes game
    public void ResumeGame()
    {
        Time.timeScale = 1;
        gamePaused = false;
        // restore banner settings
        if (banner)
        {
            banner.Hide();
        }
        // update UI
        UpdateUI();
        // manage options that could be changed in settings screen
        OnGameSettingsUpdate();
    }

    // Callback method when ESC key was clicked or OS is switching application
    public void OnEscapeClicked()
    {
        // ignore in case level finished but not displayed the result screen yet
        if (levelComplete)
        {
            return;
        }
        // While the quit dialog is open, ESC only closes it and the game stays paused.
        if (transitionManager.IsQuitLevelDialogShown())
        {
            // quit level dialog is shown, hideit and return
            HideQuitLevelDialog();
        }
        else
        {
            // no quit level dialog, pause/resume the game
            if (gamePaused)
            {
                ResumeGame();
            }
            else
            {
                PauseGame();
            }
        }
    }

    public void ShowQuiltLevelDialog()
    {
        transitionManager.ShowQuiltLevelDialog();
        // The pause buttons are hidden while the quit dialog is shown and restored when it closes.
        SetPauseStateButtonsVisible(false);
    }

    public void HideQuitLevelDialog()
    {
        transitionManager.HideQuitLevelDialog();
        SetPauseStateButtonsVisible(true);
    }

    private void SetPauseStateButtonsVisible(bool visible)
    {
        backButton.SetActive(visible);
        resumeButton.SetActive(visible);
        settingsButton.SetActive(visible);
    }

    // Updates UI (enables/disables it)
    void UpdateUI()
    {
        // configure screen controller
        foreach (var item in uiElements)
        {
            // Every listed element is toggled against the pause state, so the list must not
            // contain the pause panel or its buttons.
            item.SetActive(!gamePaused);
        }

        //pause state shadow
        pauseStatePanel.SetActive(gamePaused);
        // The pause buttons follow the pause state, so resuming also hides them.
        SetPauseStateButtonsVisible(gamePaused);
    }

    // Increments level score
    public void OnAddScore()
    {
        currScore++;
        // QUEST: collect N coins
        Statistics.AddCollectedItem();
    }

    // Updates value of the health
    public void OnHealthChanged(int health)
    {
        currHealth = health;
    }

    private void OnGameSettingsUpdate()
    {
        UpdateJoystickConfiguration();
    }

    // Called when game was over
    public void OnGameOver()
    {
        // analytics
        World world = LevelArguments.world;
        int levelIndex = LevelArguments.levelIndex;
        AnalyticsManager.LevelFailed(world, levelIndex);

        // play game over sound
        SoundManager.PlayOnceDelayed(Audio.GAME_OVER, 0.25f);

        // wait some seconds and restart the level from the start
        StartCoroutine(RestartLevel());
    }

    // Called when level was quit by press back button
    public void OnLevelQuit()
    {
        // analytics
        World world = LevelArguments.world;
        int levelIndex = LevelArguments.levelIndex;
        AnalyticsManager.LevelQuit(world, levelIndex);
        // show banner when level is quit by back button;
        // no tutorial should be shown, so we can safely show the banner
        if (banner)
        {
            banner.Show();
        }
    }

    // Called when scene is paused due to tap on pause button in gameplay scene
    public void OnPauseTapped()
    {
        // analytics
        AnalyticsManager.TapPauseButton();
    }

    // Restarts the level
    private IEnumerator RestartLevel()
    {
        // wait for some seconds to let the sound finish
        yield return new WaitForSeconds(1.0f);
        // restart the level
        World world = LevelArguments.world;
        int index = LevelArguments.levelIndex;
        transitionManager.GoToLevel(world, index);
    }

    // Called when next level button is tapped in the complete level panel
    public void OnNextLevelTap()
    {
        // ignore multiple taps
        if (!nextLevelTapped)
        {
            nextLevelTapped = true;
            // next level or level chooser should be opened
            if (LevelArguments.hasNext)
            {
                // The shared level index is advanced before loading, so the next scene reads the
                // new level from LevelArguments.
                LevelArguments.levelIndex++;
                LevelArguments.hasNext = LevelArguments.levelIndex < LevelArguments.world.GetLevelsCount() - 1;
                transitionManager.GoToLevel(LevelArguments.world, LevelArguments.levelIndex);
            }
            else
            {
                transitionManager.GoToLevelChooser();
            }
        }
    }

    // Called when player moved into finish door
    public void OnLevelFinished()
    {
        // analytics
        World world = LevelArguments.world;
        int levelIndex = LevelArguments.levelIndex;
        AnalyticsManager.LevelComplete(world, levelIndex);

        // enable next level
        OpenNextLevel();

        // start level complete
        StartCoroutine(LevelComplete());

        // play the sound of game completion (and only when level is completed,
        // without taps on final panel as it was before)
        StartCoroutine(PlayLevelCompleteSounds());
    }

    // Enables next level if it exists
    private void OpenNextLevel()
    {
        if (LevelArguments.hasNext)
        {
            // The next level is unlocked as soon as the door is reached, before the summary is
            // shown, so leaving during the summary keeps the unlock.
            int nextSceneIndex = LevelArguments.levelIndex + 1;
            LevelArguments.world.SetLevelAvailable(nextSceneIndex);
        }
    }

    private IEnumerator PlayLevelCompleteSounds()
    {
        yield return new WaitForSeconds(2.0f);
        SoundManager.PlayOnce(Audio.GAME_COMPLETE_SHORT);
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOnce(Audio.GAME_COMPLETE_LONG);
    }

    // Called when level is completed
    private IEnumerator LevelComplete()
    {
        // This is set before ResumeGame so that later pause and escape requests are ignored from
        // here on.
        levelComplete = true;

        // Resuming restores timeScale 1, which the scaled WaitForSeconds calls below need in order
        // to finish. It also hides the banner and the pause UI.
        ResumeGame();

        // fade out level music
        SoundManager.StopMusicSlowly();

        // disable controllers
        walkPanel.gameObject.SetActive(false);
        actionPanel.gameObject.SetActive(false);
        keysPanel.SetActive(false);
        statusPanel.SetActive(false);

        // Gameplay controls are already hidden, so the player sees the level for 2 seconds before
        // the summary appears.
        yield return new WaitForSeconds(2);

        // show level complete screen
        Image background = completeLevelPanel.GetComponent<Image>();
        GameObject backButton = completeLevelPanel.transform.Find(completeBackButtonName).gameObject;
        GameObject nextButton = completeLevelPanel.transform.Find(completeNextButtonName).gameObject;
        GameObject messageText = completeLevelPanel.transform.Find(completeMessageTextName).gameObject;
        GameObject scoreText = completeLevelPanel.transform.Find(completeScoreTextName).gameObject;
        GameObject enemiesText = completeLevelPanel.transform.Find(completeEnemiesTextName).gameObject;
        GameObject timeText = completeLevelPanel.transform.Find(completeTimeTextName).gameObject;

        // hide buttons for now
        background.color = new Color(0, 0, 0, 0);
        backButton.transform.localScale = new Vector2(0, 0);
        nextButton.transform.localScale = new Vector2(0, 0);

        // enable hidden score completion GUI
        completeLevelPanel.SetActive(true);

        // configure score labels
        SetText(scoreText, "Total score: " + currScore);
        SetText(enemiesText, "Enemies destroyed: " + (Statistics.GetEnemiesKilled() - initialEnemiesKilled));
        SetText(timeText, "Time spent: " + TimeUtils.GetFormattedMinSecTime(totalTime));

        // move labels to their initial positions
        AnimateText(messageText, scoreText, enemiesText, timeText, 0);

        // fade in background
        float alpha = 0;
        // The shadow fades in to shadowTargetAlpha, 0.5. At 7 alpha per second the fade
        // takes about 0.07 s, and the line after the loop sets the exact value.
        while (alpha < shadowTargetAlpha)
        {
            background.color = new Color(0, 0, 0, alpha);
            alpha += Time.deltaTime * 7;
            yield return null;
        }
        background.color = new Color(0, 0, 0, shadowTargetAlpha);

        // show back & next level buttons with bounce animation
        yield return StartCoroutine(BounceButton(backButton));
        yield return StartCoroutine(BounceButton(nextButton));

        // show labels
        yield return StartCoroutine(AnimateText(messageText, scoreText, enemiesText, timeText));

        // The ad roll happens only after all summary animations have finished.
        ShowNonRewardedAds();
    }

    // Show non-rewarded ADS
    private void ShowNonRewardedAds()
    {
        // remote parameters
        float delaySeconds = RemoteSettingsProvider.LevelCompleteAdsDelay;
        float probability = RemoteSettingsProvider.LevelCompleteAdsProbability;

        // log parameters
        Debug.LogFormat("Non-rewarded ADS parameters: delay = {0} sec, probability = {1}",
             delaySeconds, probability);

        // roll the dice
        float random = Random.value;
        // Random.value lies in 0..1, so a probability of 0 or below never shows an ad.
        if (random < probability)
        {
            // start playback
            adsNonRewarded.Show(delaySeconds);
        }
    }

    // Updates text
    private void SetText(GameObject textObject, string text)
    {
        Text textComponent = textObject.GetComponent<Text>();
        textComponent.text = text;
    }

    private IEnumerator AnimateText(GameObject message, GameObject score, GameObject enemies, GameObject time)
    {
        float value = 0;
        while (value < 1)
        {
            AnimateText(message, score, enemies, time, value);
            // At 2 units per second the labels slide in over about 0.5 s. The call after the loop
            // pins them exactly at value 1.
            value += Time.deltaTime * 2;
            yield return null;
        }
        AnimateText(message, score, enemies, time, 1);
    }

    private IEnumerator BounceButton(GameObject button)
    {
        float scale = 0;
        float time = 0;
        float maxScale = 1.3f;
        while (true)
        {
            // The straight equation 'scale = time * 7 * maxScale' also can be used (less sophisticated)
            float angle = time * 7;
            // On the first frame time is still 0, so the button starts at scale 0, matching its
            // hidden state.
            scale = Mathf.Sin(angle) * maxScale;
            time += Time.deltaTime;
            // The scale peaks at 1.3 when the angle reaches PI/2, which is about 0.22 s. The loop
            // stops once past the peak and the scale drops below 1, when the angle is about 2.26,
            // or about 0.32 s. The button is then snapped to scale 1.
            if (angle > Mathf.PI / 2 && scale < 1)
            {
                break;
            }
            button.transform.localScale = new Vector2(scale, scale);
            yield return null;
        }
        button.transform.localScale = new Vector2(1, 1);
    }

    // value: [0..1]
    private void AnimateText(GameObject message, GameObject score, GameObject enemies, GameObject time, float value)
    {
		float messageX = 0;
		// The message drops from 650 to 267 while the three labels slide in from alternate sides
		// to x = 0. At value 0.5 the score label is at x = -626.
		float messageY = Mathf.Lerp(650, 267, value);

		float scoreX = Mathf.Lerp(-1252, 0, value);
		float scoreY = 143;
		float enemiesX = Mathf.Lerp(1336, 0, value);
		float enemiesY = 8;

		float timeX = Mathf.Lerp(-1277, 0, value);
		float timeY = -129;

		message.transform.localPosition = new Vector2(messageX, messageY);
		score.transform.localPosition = new Vector2(scoreX, scoreY);
		enemies.transform.localPosition = new Vector2(enemiesX, enemiesY);
		time.transform.localPosition = new Vector2(timeX, timeY);
    }
}
