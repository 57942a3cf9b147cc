/*
 * Asks for confirmation before the exit button quits the application.
 */
using _Project.Scripts.UIScripts.HUD;
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class WelcomeMenuManager : MonoBehaviour
    {
        public void OnExitButtonClicked()
        {
            ConfirmationDialogCreator.CreateDialog("Are you sure you want to leave now?").OnConfirm += () =>
            {
                // In the editor, confirming just closes the dialog without quitting.
                if (!Application.isEditor)
                {
                    Application.Quit();
                }
            };
        }
    }
}
