using UnityEngine;
using UnityEngine.Monetization;

/// <summary>
/// Initial part of the ads integration. Here the ad system is launched.
/// </summary>
public class AdsInitializer : MonoBehaviour {
    public const string gameId = "YOUR_GAME_ID";
    
    // Launch the ad server.
    private void Start() {
        // The test mode flag follows whether this is a development build.
        var debug = Debug.isDebugBuild;
        if (debug) {
            Debug.LogFormat("[ADS] Running Ads v{0} in debug mode. Game ID: {1}", 
                Monetization.version, gameId);
        }
        Monetization.Initialize(gameId, debug);
    }
}
