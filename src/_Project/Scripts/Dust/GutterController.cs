/*
 * Shows the gutter image only when the player has the expert pack, re-checked on each GameStats
 * compute event, and reports the new state to listeners through OnGutterToggled.
 */
using System;
using _Project.Scripts.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Dust
{
    [RequireComponent(typeof(Image))]
    public class GutterController : MonoBehaviour
    {
        
        [SerializeField] private GameStats gameStats;
        [SerializeField] private Image gutterImage;
        public event Action<bool> OnGutterToggled;
        public  bool            IsEnabled { get; private set; }

        private void Awake()
        {
            GameStats.OnGameStatComputeEvent += SetGutterState;
        }

        private void OnDestroy()
        {
            GameStats.OnGameStatComputeEvent -= SetGutterState;
        }

        private void SetGutterState()
        {
            gutterImage.enabled = gameStats.HasExpertPack;
            // IsEnabled mirrors the image and stays false until the first stats computation.
            IsEnabled = gutterImage.enabled;
            OnGutterToggled?.Invoke(IsEnabled);
        }
    }
}
