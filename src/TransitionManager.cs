/*
 * Manages a full-screen black Image that fades between scenes and dims the screen behind the
 * quit-game dialog. A scene change fades the image to black and then loads the target scene. The
 * new scene's Start fades it out again unless showEnteringShadow is off. The State field gates
 * navigation: MoveToScreen and the settings unload start only when IDLE, so taps during a fade are
 * ignored. The Go methods set static argument fields before moving. Update forwards the Escape key
 * to escapeClickEvent unless SetEscKeyIgnored turned it off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class TransitionManager : MonoBehaviour
{
    private readonly String CanvasName = "Canvas";
    private readonly String QuitGameDialogName = "Quit Game Dialog";
    private readonly String QuitLevelDialogName = "Quit Level Dialog";

    private readonly String MyEmail = "developer@example.com";
    private readonly String EmailSubject = "High Voltage on " + Application.platform;

    private readonly float alphaSpeed = 3;

    [Serializable]
    public class OnEscapeClickEvent : UnityEvent { }

    public OnEscapeClickEvent escapeClickEvent;

    /// <summary>
    /// Defaults to ENTERING, the first enum member, so navigation is refused until the entering
    /// fade or ShowEnterScreenAnimation sets IDLE.
    /// </summary>
    private State state;
    private Image shadow;

    private GameObject quitGameDialog;
    private GameObject quitLevelDialog;

    /// <summary>
    /// Read in Start, so it has to be set before then, as MainScreen does in Awake.
    /// </summary>
    public bool showEnteringShadow = true;
    
    private bool escKeyIgnored;

    void Start()
    {
        // Find canvas object and use it's scale factor
        Canvas canvas = null;
        // Prefers a Canvas on the direct parent and falls back to the object named Canvas.
        if (transform.parent)
        {
            canvas = transform.parent.GetComponent<Canvas>();
        }
        if (!canvas)
        {
            canvas = Objects.FindByName(CanvasName).GetComponent<Canvas>();
        }
        float scaleFactor = canvas.scaleFactor;

        // Find popup dialog in canvas
        quitGameDialog = transform.Find(QuitGameDialogName).gameObject;
        quitGameDialog.SetActive(false);
        quitLevelDialog = transform.Find(QuitLevelDialogName).gameObject;
        quitLevelDialog.SetActive(false);

        // Calculate size of image according to canvas scale factor
        shadow = GetComponent<Image>();
        // Sized in canvas units to cover the screen: a 1920 × 1080 screen with scale factor 2
        // gives 960 × 540.
        shadow.rectTransform.sizeDelta = new Vector2(Screen.width / scaleFactor, Screen.height / scaleFactor);
        shadow.enabled = true;
        // Starts fully black so the scene stays covered until the entering fade begins.
        SetShadowAlpha(1);

        // Play screen return animation on scene start
        ShowEnterScreenAnimation();
    }

    void Update()
    {
        // Handle ESC-key click
        if (!escKeyIgnored && escapeClickEvent != null && Input.GetKeyDown(KeyCode.Escape))
        {
            escapeClickEvent.Invoke();
        }
    }

    public void SetEscKeyIgnored(bool ignored)
    {
        escKeyIgnored = ignored;
    }

    public void ShowEnterScreenAnimation()
    {
        if (showEnteringShadow)
        {
            // Return to normal state from fade effect
            StartCoroutine(EnterScreen());
        } else
        {
            // Just hide shadow. We need shadow anyway because it is simple solution to keep screen size
            SetShadowAlpha(0);
            shadow.enabled = false;
            state = State.IDLE;
        }
    }

    /// <summary>
    /// Fades from black to clear in about a third of a second at alphaSpeed 3; unscaled time keeps
    /// it running when Time.timeScale is 0.
    /// </summary>
    IEnumerator EnterScreen()
    {
        state = State.ENTERING;

        float alpha = 1;
        shadow.enabled = true;
        while (alpha > 0)
        {
            SetShadowAlpha(alpha);
            alpha -= Time.unscaledDeltaTime * alphaSpeed;

            yield return null;
        }
        SetShadowAlpha(0);
        // Disabling the image afterwards also matters to ToggleGameQuitDialog, which reads
        // shadow.enabled as the dialog state.
        shadow.enabled = false;
        state = State.IDLE;
    }

    private void PrintScenesDebugInfo()
    {
        Debug.Log("* * * Scenes debug information * * *");
        Debug.Log("Number of currently loaded scenes: " + SceneManager.sceneCount);

        Scene currentScene = SceneManager.GetActiveScene();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (currentScene.name.Equals(scene.name))
            {
                Debug.Log(String.Format(" [*] {0}", scene.name));
            }
            else
            {
                Debug.Log(String.Format(" [ ] {0}", scene.name));
            }
        }
    }

    /// <summary>
    /// Fades to black, then loads the scene at target.path; additive mode keeps the current scene
    /// loaded beneath it.
    /// </summary>
    IEnumerator LeaveScreen(ScreenItem target, bool additive)
    {
        state = State.LEAVING;

        float alpha = 0;
        SetShadowAlpha(alpha);
        shadow.enabled = true;
        while (alpha < 1)
        {
            SetShadowAlpha(alpha);
            alpha += Time.unscaledDeltaTime * alphaSpeed;

            yield return null;
        }

        SetShadowAlpha(1);
        SceneManager.LoadScene(target.path, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        state = State.IDLE;
    }

    /// <summary>
    /// Same fade as LeaveScreen, but it ends by unloading the target's scene instead of loading
    /// one; GoBackFromSettings uses it for a settings screen loaded over a level.
    /// </summary>
    IEnumerator UnloadScreen(ScreenItem target)
    {
        state = State.LEAVING;

        // Fade out effect
        float alpha = 0;
        SetShadowAlpha(alpha);
        shadow.enabled = true;
        while (alpha < 1)
        {
            SetShadowAlpha(alpha);
            alpha += Time.unscaledDeltaTime * alphaSpeed;

            yield return null;
        }

        SetShadowAlpha(1);
        SceneManager.UnloadScene(target.path);
        state = State.IDLE;
    }

    private void SetShadowAlpha(float alpha)
    {   
        shadow.color = new Color(0, 0, 0, alpha);
    }

    public void GoToMain()
    {
        // Returning to the menu skips the intro animation but keeps the entering fade.
        MainScreenArguments.showInitialAnimation = false;
        MainScreenArguments.showInitialShadow = true;
        MoveToScreen(ScreensCollection.MainScreen, false);
    }

    public void GoToSettings()
    {
        SettingsScreenArguments.cameFromLevelScreen = false;
        MoveToScreen(ScreensCollection.SettingsScreen, false);
    }

    public void GoToSettingsFromLevel()
    {
        SettingsScreenArguments.cameFromLevelScreen = true;
        // The additive load keeps the level scene alive under the settings screen, and the flag
        // makes GoBackFromSettings unload settings rather than open the main screen.
        MoveToScreen(ScreensCollection.SettingsScreen, true);
    }

    public void GoBackFromSettings()
    {
        if (SettingsScreenArguments.cameFromLevelScreen)
        {
            if (state == State.IDLE)
            {
                StartCoroutine(UnloadScreen(ScreensCollection.SettingsScreen));
            }
        } else
        {
            GoToMain();
        }
    }

    public void GoToCredits()
    {
        MoveToScreen(ScreensCollection.CreditsScreen, false);
    }

    public void GoToStats()
    {
        MoveToScreen(ScreensCollection.StatsScreen, false);
    }

    public void GoToWorldChooser()
    {
        MoveToScreen(ScreensCollection.ChooseWorldScreen, false);
    }

    public void GoToLevelChooser()
    {
        MoveToScreen(ScreensCollection.ChooseLevelScreen, false);
    }

    public void GoToLevel(World world, int index)
    {
        // The scene path is the world directory plus the zero-based index, e.g. index 3 gives the
        // directory followed by "/3".
        String path = world.GetDirectory() + "/" + index;
        ScreenItem screenItem = new ScreenItem(path);

        MoveToScreen(screenItem, false);
    }

    private void MoveToScreen(ScreenItem target, bool additive)
    {
        if (state == State.IDLE)
        {
            StartCoroutine(LeaveScreen(target, additive));
        }
    }

    public void ToggleGameQuitDialog()
    {
        // shadow.enabled doubles as the open flag: enabled means the dialog is up, and opening it
        // dims the screen to half alpha behind it.
        if (shadow.enabled)
        {
            shadow.enabled = false;
            SetShadowAlpha(0);
            quitGameDialog.SetActive(false);
        } else
        {
            shadow.enabled = true;
            SetShadowAlpha(0.5f);
            quitGameDialog.SetActive(true);
        }
    }

    public void ShowQuiltLevelDialog()
    {
        quitLevelDialog.SetActive(true);
    }

    public void HideQuitLevelDialog()
    {
        quitLevelDialog.SetActive(false);
    }

    public bool IsQuitLevelDialogShown()
    {
        return quitLevelDialog.activeSelf;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void EmailMe()
    {
        AnalyticsManager.TapEmailMeButton();
        // Opens a mailto link whose subject names the current platform, after
        // AnalyticsManager.TapEmailMeButton is called.
        Application.OpenURL("mailto:" + MyEmail + "?subject=" + EmailSubject);
    }

    public void OpenInstagram()
    {
        String instagramUrl = RemoteSettingsProvider.InstagramUrl;
        // Opens nothing and calls no analytics when the remote URL is null or empty.
        if (instagramUrl != null && instagramUrl.Length > 0)
        {
            AnalyticsManager.TapInstagramButton();
            Application.OpenURL(instagramUrl);
        }
    }

    public void PlayMenuButtonClickSound()
    {
        SoundManager.PlayOnce(Audio.UI_BUTTON_CLICK);
    }

    private enum State
    {
        ENTERING, IDLE, LEAVING
    }
}
