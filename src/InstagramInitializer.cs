/*
 * Shows or hides the Text and Button objects once a second, depending on whether
 * RemoteSettingsProvider currently holds an Instagram URL.
 */
using System.Collections;
using UnityEngine;

public class InstagramInitializer : MonoBehaviour
{
    private readonly float UrlPollingInterval = 1f;
    private readonly string EmptyInstagramUrl = "_";

    private void Start()
    {
        StartCoroutine(PollUrl());
    }

    private IEnumerator PollUrl()
    {
        // Unity's bool conversion ends the loop once this object is destroyed.
        while (gameObject)
        {
            var url = RemoteSettingsProvider.InstagramUrl;
            // InstagramUrl stays null until remote settings first complete, and "_" is the
            // provider's fallback, so both count as no URL.
            if (url == null || url.Equals(EmptyInstagramUrl))
            {
                Text.SetActive(false);
                Button.SetActive(false);
            }
            else
            {
                Text.SetActive(true);
                Button.SetActive(true);
            }
            yield return new WaitForSeconds(UrlPollingInterval);
        }
    }

    public GameObject Text;
    public GameObject Button;
}
