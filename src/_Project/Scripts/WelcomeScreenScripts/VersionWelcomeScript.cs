/*
 * Writes "Version" followed by Application.version into a label when the object wakes.
 */
using TMPro;
using UnityEngine;



namespace _Project.Scripts.WelcomeScreenScripts
{
    public class VersionWelcomeScript : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI versionText;

        private void Awake()
        {
            versionText.text = "Version " + Application.version;
        }
    }
}
