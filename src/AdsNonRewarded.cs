using System.Collections;
using UnityEngine;
using UnityEngine.Monetization;

/// <summary>
/// Controls the display of non-rewarded video ads.
/// </summary>
public class AdsNonRewarded : MonoBehaviour {
    /// <summary>Checks whether the ads server has been launched at this level.</summary>
    private bool launched = false;
    
    /// <summary>The placement id of the video ad.</summary>
    private readonly string AdsNonRewardedPlacementId = "video";
    
    /// <summary>Launches the video ad.</summary>
    /// <param name="delay">the delay in seconds needed to launch the ad server</param>
    public void Show(float delay) {
        // Shows at most one video per component instance.
        if (!launched) {
            launched = true;
            StartCoroutine(Launch(delay));
        }
    }

    /// <summary>Launches the video ad.</summary>
    /// <param name="delay">the delay in seconds needed to launch the ad server</param>
    private IEnumerator Launch(float delay) {
        yield return new WaitForSecondsRealtime(delay);
        // Polls every half second in scaled time, so a paused game keeps waiting here.
        while(!Monetization.IsReady(AdsNonRewardedPlacementId)) {
            Debug.Log("[ADS] Launching non-rewarded video...");
            yield return new WaitForSeconds(0.5f);
        }
        var content = Monetization.GetPlacementContent(AdsNonRewardedPlacementId) 
            as ShowAdPlacementContent;
        // The cast gives null when the placement content is not a ShowAdPlacementContent.
        if (content == null) {
            Debug.Log("[ADS] Nothing to show in non-rewarded video");
        } else {
            Debug.Log("[ADS] Playing non-rewarded video");
            content.Show();
        }
    }
}
