/*
 * Keeps one persistent instance that subscribes to Unity Remote Settings. Each time a fetch
 * completes, it copies three values into static properties that other scripts read. Until the
 * first Completed event, the float properties are 0 and InstagramUrl is null.
 */
using UnityEngine;

public class RemoteSettingsProvider : MonoBehaviour
{
    private static RemoteSettingsProvider instance;

    private readonly float DefaultLevelCompleteAdsDelayValue = 1f;
    private readonly float DefaultLevelCompleteAdsProbabilityValue = 0.5f;
    private readonly string DefaultInstagramUrl = "_";

    private readonly string KeyLevelCompleteAdsDelay = "level_complete_ads_delay";
    private readonly string KeyLevelCompleteAdsProbability = "level_complete_ads_probability";
    private readonly string KeyInstagramUrl = "url_instagram";

    public static float LevelCompleteAdsDelay { get; private set; }
    public static float LevelCompleteAdsProbability { get; private set; }
    public static string InstagramUrl { get; private set; }

    private void Start()
    {
        // The first instance becomes the shared one and survives scene loads through
        // DontDestroyOnLoad below; any later instance destroys itself.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // The duplicate is destroyed and adds no Completed handler.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        RemoteSettings.Completed += OnComplete;
    }

    private void OnComplete(bool fromServer, bool changed, int response)
    {
        // Each key falls back to its default when absent: delay 1 s, probability 0.5, and URL "_",
        // which InstagramInitializer treats as no URL.
        LevelCompleteAdsDelay = RemoteSettings.GetFloat(KeyLevelCompleteAdsDelay, DefaultLevelCompleteAdsDelayValue);
        LevelCompleteAdsProbability = RemoteSettings.GetFloat(KeyLevelCompleteAdsProbability, DefaultLevelCompleteAdsProbabilityValue);
        InstagramUrl = RemoteSettings.GetString(KeyInstagramUrl, DefaultInstagramUrl);
        // Logs the fetch result and each value for checking what the server supplied.
        Debug.LogFormat("[REMOTE] Complete (from server: {0}, changed: {1}, response: {2})", fromServer, changed, response);
        Debug.LogFormat("[REMOTE] Level complete ADS delay: {0} sec", LevelCompleteAdsDelay);
        Debug.LogFormat("[REMOTE] Level complete ADS probability: {0}", LevelCompleteAdsProbability);
        Debug.LogFormat("[REMOTE] Instagram URL: {0}", InstagramUrl);
    }
}
