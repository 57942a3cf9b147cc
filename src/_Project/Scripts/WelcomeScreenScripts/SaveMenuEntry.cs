/*
 * Drives one row of the save-slot menu. A filled slot shows the save's name, a live "time ago"
 * label and a delete button; an empty slot shows "New Game". Clicking stores the slot number in
 * SaveFileIO and loads the main scene. Deleting takes three confirmations, then redraws the row as
 * empty.
 */
using System;
using System.Collections;
using System.IO;
using _Project.Scripts.Persistence;
using _Project.Scripts.UIScripts.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace _Project.Scripts.WelcomeScreenScripts
{
    internal class SaveMenuEntry : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI dateText;
        [SerializeField] private Button trashButton;
        
        [SerializeField] private HorizontalLayoutGroup textLayoutGroup;

        private const int RightPaddingTrashVisible = 60;
        private const int RightPaddingTrashInvisible = 10;
        private int saveNumber;

        public void SetSaveInfo(FileInfo fileInfo, int saveNumber)
        {
            // Takes the name up to the first dot and inserts a space after the fourth character,
            // so a file named Save1.dat shows as "Save 1". A name shorter than four characters
            // before the dot makes Insert throw.
            titleText.text = fileInfo != null ? fileInfo.Name.Split(".")[0].Insert(4," ") : "New Game";
            this.saveNumber = saveNumber;
            // The wider right padding leaves room for the trash button, which only filled slots
            // show.
            textLayoutGroup.padding.right = fileInfo == null ? RightPaddingTrashInvisible : RightPaddingTrashVisible;

            if (fileInfo == null)
            {
                dateText.transform.gameObject.SetActive(false);
                trashButton.transform.gameObject.SetActive(false);
            }
            else
            {
                // Refreshes the age label once a second until this object is disabled or
                // destroyed.
                StartCoroutine(TimeCoroutine(fileInfo));
            }
        }

        private IEnumerator TimeCoroutine(FileInfo fileInfo)
        {
            var wait = new WaitForSeconds(1f);
            while (true)
            {
                var timeDiff = (DateTime.UtcNow - fileInfo.LastWriteTimeUtc);
                var secs = (int)timeDiff.TotalSeconds;
                var mins = (int)timeDiff.TotalMinutes;
                var hours = (int)timeDiff.TotalHours;
                var days = (int)timeDiff.TotalDays;
                
                dateText.text = ((int)timeDiff.TotalHours).ToString() + " hours ago";
                // Uses the largest whole unit that is at least one. For example, 150 seconds gives
                // mins = 2, which reads "2 minutes ago", and 90 minutes gives hours = 1, which
                // reads "1 hour ago".
                var count = days > 0 ? days : hours > 0 ? hours : mins > 0 ? mins : secs;
                var subText = days > 0 ? "day" : hours > 0 ? "hour" : mins > 0 ? "minute" : "second";
                var plural = count > 1 ? "s" : "";
                // Any age under one second reads "Just now", and a count of exactly one stays
                // singular.
                dateText.text = secs < 1 ? "Just now" : $"{count} {subText}{plural} ago";
                
                yield return wait;
            }

 
        }

        public void OnClick()
        {
            // The slot number is stored before the scene load starts, so the main scene can read
            // which save to open.
            SaveFileIO.SaveId = saveNumber;
            
            SceneManager.LoadSceneAsync("MainScene");
        }

        public void OnTrashClick()
        {
            // Each confirmation opens the next dialog, and only the third one deletes the save.
            ConfirmationDialogCreator.CreateDialog("Are you sure you want to delete this save?\n(This is irreversible)")
                .OnConfirm += () =>
                {
                    ConfirmationDialogCreator.CreateDialog("Are you absolutely certain you want to delete this save?\n(This action cannot be undone)")
                        .OnConfirm += () =>
                        {
                            ConfirmationDialogCreator.CreateDialog("Final confirmation: Are you 100% sure you want to delete this save?\n(This action cannot be undone and all progress will be lost)")
                                .OnConfirm += () =>
                                {
                                    SaveFileIO.DeleteSave(saveNumber);
                                    // Redraws this row as an empty slot, hiding its date and trash
                                    // button.
                                    SetSaveInfo(null, saveNumber);
                                };
                        };
                };
        }
    }
}
