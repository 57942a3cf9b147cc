/*
 * Sends the game's screen visits, UI taps, in-app purchase results and level progress to Unity
 * Analytics, and echoes each one to the console in debug builds. Every public method is static,
 * builds an event name and an optional parameter dictionary from the constants below, and passes
 * them to AnalyticsEvent. Level screens and level start, fail, complete and quit events all get
 * their names from GetScreenName, so a level's screen visit and its progress events share one
 * name. The only instance work is turning analytics on when the component wakes.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/*
 * Analytics system.
 * 
 * Level and level screen events are named like this: WORLD_LEVELNUMBER, e.g.
 * LAB_0, LAB_4, RETRO_12, etc.
 * */
public class AnalyticsManager : MonoBehaviour {

    // Screen names.
    private const string MainScreenName = "Main";
    private const string StatsScreenName = "Statistics";
    private const string SettingsScreenName = "Options";
    private const string CreditsScreenName = "Credits";
    private const string WorldChooserScreenName = "World Chooser";
    private const string WorldLevelScreenName = "Level Chooser";
    private const string GenericLevelScreenName = "Level";

    // Generic screen and event parameter names.
    private const string SettingsScreenSource = "From";
    private const string WorldLongName = "Name";
    private const string WorldShortName = "Directory";
    private const string Value = "Value";
    private const string ProductId = "ProductId";
    
    // Events.
    private const string TapThunderHintEvent = "Tap Thunder Hint";

    private const string TapSoundOptionEvent = "Tap Sound Option";
    private const string TapMusicOptionEvent = "Tap Music Option";
    private const string TapJoystickOptionEvent = "Tap Joystick Option";

    private const string TapEmailMeButtonEvent = "Tap Email Me Button";
    private const string TapInstagramButtonEvent = "Tap Instagram Button";

    private const string TapPauseButtonEvent = "Tap Pause Button";

    /// <summary>
    /// Init results and buy results each use one event name for both success and failure. The Value
    /// parameter tells them apart: "OK" on success, the error text on failure.
    /// </summary>
    private const string PurchaserInitResultEvent = "Purchaser Init Result";
    private const string PurchaserRestoreEvent = "Purchaser Restore";
    private const string PurchaserBuyEvent = "Purchaser Buy";
    private const string PurchaserBuyResultEvent = "Purchaser Buy Result";
    private const string PurchaserFlowErrorEvent = "Purchaser Flow Error";
    


    /// <summary>
    /// Sets the global Analytics.enabled flag when this component wakes. The static reporting
    /// methods below use no state of any instance of this class.
    /// </summary>
    private void Awake() {
        Analytics.enabled = true;
    }

    public static void EnterMainScreen() {
        Log("Enter screen: {0}", MainScreenName);
        AnalyticsEvent.ScreenVisit(MainScreenName);
    }

    public static void EnterStatsScreen() {
        Log("Enter screen: {0}", StatsScreenName);
        AnalyticsEvent.ScreenVisit(StatsScreenName);
    }

    /// <summary>
    /// The From parameter records where the settings screen was opened: true gives "Level" and
    /// false gives "Main".
    /// </summary>
    public static void EnterSettingsScreen(bool fromLevel) {
        string source = fromLevel ? GenericLevelScreenName : MainScreenName;

        Log("Enter screen: {0} from {1}", SettingsScreenName, source);

        AnalyticsEvent.ScreenVisit(
            SettingsScreenName, new Dictionary<string, object> {
                { SettingsScreenSource, source }
            }
        );
    }

    public static void EnterCreditsScreen() {
        Log("Enter screen: {0}", CreditsScreenName);
        AnalyticsEvent.ScreenVisit(CreditsScreenName);
    }

    public static void EnterWorldChooserScreen() {
        Log("Enter screen: {0}", WorldChooserScreenName);
        AnalyticsEvent.ScreenVisit(WorldChooserScreenName);
    }

    /// <summary>
    /// Reports both the world's display name and its directory. The directory is the same string
    /// that GetScreenName upper-cases for level names.
    /// </summary>
    public static void EnterLevelChooserScreen(World world) {
        Log("Enter screen: {0}, world: {1}", WorldLevelScreenName, world.GetName());

        AnalyticsEvent.ScreenVisit(
            WorldLevelScreenName,
            new Dictionary<string, object>{
                { WorldLongName, world.GetName() },
                { WorldShortName, world.GetDirectory() }
            }
        );
    }

    // Index is 0-based.
    public static void EnterLevelScreen(World world, int index) {
        string screenName = GetScreenName(world, index);

        Log("Enter screen: {0}", screenName);
        AnalyticsEvent.ScreenVisit(screenName);        
    }

    // Index is 0-based.
    private static string GetScreenName(World world, int index) {
        return
            world == null
                ? "Test Screen Name"
                : world.GetDirectory().ToUpper() + "_" + index;
    }

    public static void PurchaserRestoreResult(string message) {
        Log("Purchaser restore: " + message);
        AnalyticsEvent.Custom(
            PurchaserRestoreEvent,
            new Dictionary<string, object> {
                { Value, message }
            }
        );
    }

    public static void PurchaserFlowError(string error) {
        Log("Purchaser flow error: " + error);
        AnalyticsEvent.Custom(
            PurchaserFlowErrorEvent, 
            new Dictionary<string, object>{
                {Value, error}
            }
        );
    }

    public static void PurchaserInitSuccess() {
        Log("Purchaser init OK");
        AnalyticsEvent.Custom(
            PurchaserInitResultEvent,
            new Dictionary<string, object>{
                {Value, "OK"}
            }
        );
    }

    public static void PurchaserInitFailed(string error) {
        Log("Purchaser init failed: " + error);
        AnalyticsEvent.Custom(
            PurchaserInitResultEvent,
            new Dictionary<string, object> {
                {Value, error}
            }
        );
    }

    /// <summary>
    /// Reports the attempt to buy before any outcome is known. PurchaserBuySuccess or
    /// PurchaserBuyFailed later reports the result under the same product id.
    /// </summary>
    public static void PurchaserBuy(string productId) {
        Log("Purchaser buy: " + productId);
        AnalyticsEvent.Custom(
            PurchaserBuyEvent,
            new Dictionary<string, object> {
                {ProductId, productId}
            }
        );
    }

    public static void PurchaserBuySuccess(string productId) {
        Log("Purchaser buy OK: " + productId);
        AnalyticsEvent.Custom(
            PurchaserBuyResultEvent,
            new Dictionary<string, object> {
                {ProductId, productId},
                {Value, "OK"}
            }
        );
    }

    public static void PurchaserBuyFailed(string productId, string error) {
        Log("Purchaser buy failed: " + productId + ", error: " + error);
        AnalyticsEvent.Custom(
            PurchaserBuyResultEvent,
            new Dictionary<string, object> {
                {ProductId, productId},
                {Value, error}
            }
        );
    }
    
    public static void TapThunderHint() {
        Log("Tap thunder hint");
        AnalyticsEvent.Custom(TapThunderHintEvent);
    }

    /// <summary>
    /// Value holds the bool passed in, sent as a bool and not as text.
    /// </summary>
    public static void TapSoundOption(bool on) {
        Log("Tap sound option: {0}", on);
        AnalyticsEvent.Custom(
            TapSoundOptionEvent, 
            new Dictionary<string, object>{
                {Value, on}
            }
        );
    }

    public static void TapMusicOption(bool on) {
        Log("Tap music option: {0}", on);
        AnalyticsEvent.Custom(
            TapMusicOptionEvent,
            new Dictionary<string, object>{
                {Value, on}
            }
        );
    }

    public static void TapJoystickOption(bool on) {
        Log("Tap joystick option: {0}", on);
        AnalyticsEvent.Custom(
            TapJoystickOptionEvent,
            new Dictionary<string, object>{
                {Value, on}
            }
        );
    }

    public static void TapEmailMeButton() {
        Log("Tap email me button");
        AnalyticsEvent.Custom(TapEmailMeButtonEvent);
    }

    public static void TapInstagramButton() {
        Log("Tap Instagram button");
        AnalyticsEvent.Custom(TapInstagramButtonEvent);
    }

    public static void TapPauseButton() {
        Log("Tap pause button");
        AnalyticsEvent.Custom(TapPauseButtonEvent);
    }

    /// <summary>
    /// Level progress events reuse GetScreenName, so a level's name matches what EnterLevelScreen
    /// reports for the same world and index. A null world gives the same fixed name here as well.
    /// </summary>
    public static void LevelStart(World world, int levelIndex) {
        string levelName = GetScreenName(world, levelIndex);

        Log("Level started: {0}", levelName);
        AnalyticsEvent.LevelStart(levelName);
    }

    public static void LevelFailed(World world, int levelIndex) {
        string levelName = GetScreenName(world, levelIndex);

        Log("Level failed: {0}", levelName);
        AnalyticsEvent.LevelFail(levelName);
    }

    public static void LevelComplete(World world, int levelIndex) {
        string levelName = GetScreenName(world, levelIndex);

        Log("Level complete: {0}", levelName);
        AnalyticsEvent.LevelComplete(levelName);
    }

    public static void LevelQuit(World world, int levelIndex) {
        string levelName = GetScreenName(world, levelIndex);

        Log("Level quit: {0}", levelName);
        AnalyticsEvent.LevelQuit(levelName);
    }

    /// <summary>
    /// Messages print only when Debug.isDebugBuild is true, so release builds send the events
    /// without any console output.
    /// </summary>
    private static void Log(string format, params object[] args) {
        if (Debug.isDebugBuild) {
            // Callers that pass a pre-built message with no args skip string.Format, so a literal
            // '{' or '}' in that message is printed as it is.
            string msg = args.Length > 0 ? string.Format(format, args) : format;
            Debug.Log("[ANALYTICS] " + msg);
        }
    }
}
