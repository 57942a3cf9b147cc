/*
 * Keeps display settings in PlayerPrefs behind static properties whose setters both persist the
 * value and apply it to the engine, so they can be read and written without an instance. At
 * startup the component's Awake replays every stored value through those setters, which applies
 * the saved settings and fires the toggle events once. It then keeps the object across scene
 * loads.
 */
using System;
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public class GraphicsSettingsManager : MonoBehaviour
    {
        public static event Action<bool> OnPreFullScreenToggle;
        public static event Action<bool> OnFpsCounterToggle;

        public static bool Fullscreen
        {
            get => PlayerPrefs.GetInt("FullScreen", 1) == 1;
            set
            {
                // Listeners get the new value before it is stored or applied to Screen.
                OnPreFullScreenToggle?.Invoke(value);
                PlayerPrefs.SetInt("FullScreen", value ? 1 : 0);
                Screen.fullScreen = value;
            }
        }

        public static int VSyncCount
        {
            get => PlayerPrefs.GetInt(nameof(VSyncCount), 1);
            set
            {
                // Anything outside 0 to 4 is replaced by 1 before storing, so a request for 7
                // saves and applies 1.
                if (value is < 0 or > 4)
                {
                    Log.Debug($"Invalid VSyncCount value: {value}");
                    value = 1;
                }

                PlayerPrefs.SetInt(nameof(VSyncCount), value);
                QualitySettings.vSyncCount = value;
            }
        }

        public static int TargetFrameRate
        {
            get => PlayerPrefs.GetInt(nameof(TargetFrameRate), -1);
            set
            {
                PlayerPrefs.SetInt(nameof(TargetFrameRate), value);
                Application.targetFrameRate = value;
            }
        }

        public static bool ShowFPS
        {
            // Only stored and announced; the counter itself is left to the event's listeners.
            get => PlayerPrefs.GetInt(nameof(ShowFPS), 0) == 1;
            set
            {
                OnFpsCounterToggle?.Invoke(value);
                PlayerPrefs.SetInt(nameof(ShowFPS), value ? 1 : 0);
            }
        }

        private static bool _particleOutline;

        public static bool ParticleOutline
        {
            // Reads the cached field rather than PlayerPrefs, so it reports false until Awake
            // loads the stored value.
            get => _particleOutline;
            set
            {
                PlayerPrefs.SetInt("DustParticleOutline", value ? 1 : 0);
                _particleOutline = value;
            }
        }

        private void Awake()
        {
            Fullscreen = Fullscreen;
            VSyncCount = VSyncCount;
            TargetFrameRate = TargetFrameRate;
            ShowFPS = ShowFPS;
            ParticleOutline = PlayerPrefs.GetInt("DustParticleOutline", 0) == 1;

            DontDestroyOnLoad(gameObject);
        }
    }
}
