/*
 * Reports entry into the credits screen to analytics once, when the component awakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreenManager : MonoBehaviour {

    private void Awake() {
        AnalyticsManager.EnterCreditsScreen();
    }
}
