// The "WelcomeScene": save slots 1-4, the GPU check with its bypass, the exit button, the decoration
// (welcome lumps pushed by the mouse, AVAs, the quote marquee, the version), and the objects that live on
// across scenes (settings managers, the confirmation dialog creator, the exception manager).
using System.Linq;
using _Project.Scripts;
using _Project.Scripts.Persistence;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Sound;
using _Project.Scripts.SoundScripts;
using _Project.Scripts.SoundScripts.Effects;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.Utils;
using _Project.Scripts.WelcomeScreenScripts;
using _Project.Scripts.WelcomeScreenScripts.Lumps;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static class WelcomeScene
    {
        /// <summary>
        /// Prefabs.Ensure runs first because SaveMenuEntry, WelcomeAVA and WelcomeLump are read
        /// below and stay null until it has run.
        /// </summary>
        public static void Build()
        {
            Prefabs.Ensure();
            Common.Camera();
            Common.EventSystem();
            Common.Persistent();

            // This single WorldInfo, with its dimension loaded from Data.WorldDimension, is shared
            // by the AVA manager and the lump spawner.
            var worldInfo = new GameObject("WorldInfo").AddComponent<WorldInfo>()
                .Set("worldDimension", Kit.Load<Dimension2D>(Data.WorldDimension));

            var sound = new GameObject("SoundManager");
            // Both players below share this SoundManager, and each gets its own audio source:
            // Theme and LumpPickup.
            var soundManager = sound.AddComponent<SoundManager>();
            sound.AddComponent<ThemePlayer>().Set("soundManager", soundManager).Set("audioSource", Kit.Audio(sound, "Theme"));
            sound.AddComponent<WelcomeLumpPickupSoundEffectPlayer>().Set("soundManager", soundManager)
                .Set("lumpPickupSound", Kit.Audio(sound, "LumpPickup"));

            var canvas = Common.Canvas();
            var menu = Kit.Node("WelcomeMenu", canvas).AddComponent<WelcomeMenuManager>();
            var saves = Kit.Node("SaveMenu", canvas);
            saves.AddComponent<WelcomeSaveManager>().Set("saveMenuEntryPf", Prefabs.SaveMenuEntry);
            var overlay = Kit.Node("GpuUnsupportedOverlay", canvas);
            Kit.Text(overlay, "Text", "Your graphics card does not support compute shaders (shader model 5.0).");
            // The checker is made before the overlay's Bypass button so that button can bind to
            // checker.OnBypass.
            var checker = Kit.Node("ShaderChecker", canvas).AddComponent<ShaderChecker>()
                .Set("saveButtonParent", saves).Set("gpuUnsupportedOverlay", overlay);
            Kit.Button(overlay, "BypassButton", "Bypass", checker.OnBypass);
            Kit.Button(canvas, "ExitButton", "Exit", menu.OnExitButtonClicked);
            // VersionText and DustFactText are created directly under the canvas, not under their
            // Version and DustFacts nodes.
            Kit.Node("Version", canvas).AddComponent<VersionWelcomeScript>().Set("versionText", Kit.Text(canvas, "VersionText"));
            Kit.Node("DustFacts", canvas).AddComponent<DustFactMarquee>().Set("dustFactText", Kit.Text(canvas, "DustFactText"));
            Common.EncounteredIssue(canvas);

            var avas = new GameObject("AVAWelcomeManager").AddComponent<AVAWelcomeManager>();
            avas.avaPrefab = Prefabs.WelcomeAVA;
            avas.worldInfo = worldInfo;
            // avaCount is set through Set, unlike the two public fields assigned above.
            avas.Set("avaCount", 3);
            // ToList turns the dust data into a new list when the scene is built, and that list is
            // what the spawner stores.
            new GameObject("WelcomeLumpSpawner").AddComponent<WelcomeLumpSpawner>()
                .Set("lumpPrefab", Prefabs.WelcomeLump).Set("worldInfo", worldInfo)
                .Set("dusts", Data.DustsInGame().ToList());
        }
    }
}
