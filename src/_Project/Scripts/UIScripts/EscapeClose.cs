/*
 * Deactivates its own GameObject when Escape is pressed, except while a prestige is running.
 */
using _Project.Scripts.Features.Prestige;
using UnityEngine;

namespace _Project.Scripts.UIScripts
{
    public class EscapeClose : MonoBehaviour
    {

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape) || PrestigeManager.IsPrestiging) return;
            gameObject.SetActive(false);
        }
    }
}
