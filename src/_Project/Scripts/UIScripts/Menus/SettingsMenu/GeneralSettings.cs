/*
 * Wires the three general-settings buttons to save, quit and return-to-menu actions through a
 * SaveManager looked up once in Awake. The save button calls Save directly and picks its
 * notification from the bool Save returns. The other two buttons first open a confirmation dialog
 * and act only in its OnConfirm handler, calling Save(true) and then quitting or loading
 * WelcomeScene.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.Notifications;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class GeneralSettings : MonoBehaviour
    {
        [SerializeField]
        private Button saveButton;
        [SerializeField]
        private Button saveAndExitButton;
        [SerializeField]
        private Button mainMenuButton;

        private SaveManager saveManager;

        private void Awake()
        {
            // Looked up once here, so every listener below uses the SaveManager present when this
            // object wakes.
            saveManager = FindObjectOfType<SaveManager>();

            saveButton.onClick.AddListener(
                () =>
                {
                    // A false return from Save is reported with the cooldown message and a true
                    // one as success; nothing else is done in either case.
                    if (!saveManager.Save())
                    {
                        NotificationManager.PublishNotification(
                            "You can only save once every 60 seconds!",
                            3f
                        );
                    }

                    else
                    {
                        NotificationManager.PublishNotification(
                            "Game successfully saved!",
                            3f
                        );
                    }
                }
            );
            saveAndExitButton.onClick.AddListener(
                () =>
                {
                    ConfirmationDialog confirmationDialog = ConfirmationDialogCreator.CreateDialog(
                        "Are you sure you want to exit?"
                    );

                    // Only OnConfirm is subscribed, so cancelling the dialog does nothing.
                    confirmationDialog.OnConfirm += () =>
                    {
                        // The save is requested before quitting so the game is saved first.
                        saveManager.Save(true);

                        // Application.Quit has no effect in the editor, so it is skipped there and
                        // confirming only saves.
                        if (!Application.isEditor)
                            Application.Quit();
                    };
                }
            );
            mainMenuButton.onClick.AddListener(
                () =>
                {
                    ConfirmationDialog confirmationDialog = ConfirmationDialogCreator.CreateDialog(
                        "Are you sure you want to return to the Main Menu? (Your game will be saved)"
                    );

                    confirmationDialog.OnConfirm += () =>
                    {
                        saveManager.Save(true);

                        // Single mode replaces all loaded scenes with WelcomeScene; the save call
                        // has already returned before the load starts.
                        SceneManager.LoadSceneAsync(
                            "WelcomeScene",
                            LoadSceneMode.Single
                        );
                    };
                }
            );
        }
    }
}
