using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

/// <summary>
/// Controls the display and the hiding of the banner 
/// ads if the user hasn't bought the ads removal IAP yet.
/// </summary>
public class AdsBanner : MonoBehaviour {
    /// <summary>The singleton instance.</summary>
    private static AdsBanner instance;
    
    /// <summary>The placement id of the banner ad.</summary>
    private readonly string BannerPlacementId = "menuBanner";

    /// <summary>Checks whether the banner has been displayed at least once.</summary>
    private static bool ready = false;

    /// <summary>Checks whether banner ads are enabled. Should be disabled
    /// once the ads removal IAP has been purchased by the user.</summary>
    private static bool adsEnabled;

    /// <summary>Checks whether the ads are enabled.</summary>
    private void Awake() {
        // Checked in Awake on every instance, including duplicates that Start will destroy.
        adsEnabled = !Purchaser.IsProductBought(Products.RemoveAds);
    }
    
    /// <summary>Initializes the ads banner.</summary>
    private void Start() {
        if (instance == null) {
            instance = this;
            if (adsEnabled) {
                StartCoroutine(Launch());
            }
        } else if (instance != this) {
            Destroy(gameObject);
        }
        // This runs even for a duplicate that was just queued for destruction, since Destroy only
        // takes effect at the end of the frame.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Launches the ads banner.</summary>
    private IEnumerator Launch() {
        if (!ready) {
            Debug.Log("[ADS] Launching banner...");
            // The readiness check runs only until the banner has been shown once; after that Show
            // displays it right away.
            while (!Advertisement.IsReady(BannerPlacementId)) {
                // Realtime waiting keeps polling even while the game's time scale is paused.
                yield return new WaitForSecondsRealtime(0.25f);
            }
        }
        Debug.Log("[ADS] Show banner");
        ready = true;
        Advertisement.Banner.Show(BannerPlacementId);
    }

    /// <summary>Displays the banner ad.</summary>
    public void Show() {
        if (adsEnabled) {
            // Stopping coroutines first prevents two Launch loops from running at once.
            StopAllCoroutines();
            StartCoroutine(Launch());
        }
    }
    
    /// <summary>Hides the banner ad.</summary>
    public void Hide() {
        if (adsEnabled) {
            Debug.Log("[ADS] Hide banner");
            StopAllCoroutines();
            Advertisement.Banner.Hide(false);
        }
    }
    
    /// <summary>Disables the banner ad.</summary>
    public void Disable() {
        // This only stops future Show and Hide calls; a banner that is already visible is not
        // hidden here.
        adsEnabled = false;
    }
}
