/*
 * Builds one HUD slider per dust type and keeps each slider's visibility in step with its type's
 * unlocked flag. After every save load it waits until the end of the frame, then destroys and
 * recreates all sliders from DustManager.DustTypesInGame, hiding the locked ones. Sliders maps
 * each dust type id to its slider. Unlock events show the matching slider, and OnPrestige
 * reapplies every flag.
 */
using System.Collections;
using System.Collections.Generic;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.UIScripts.Sliders;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD
{
    public class HUDController : MonoBehaviour, IPrestigeable
    {
        [SerializeField] private DustManager dustManager;
        
        [SerializeField] private GameObject dustLumpSliderPrefab;
        [field: SerializeField] public GameObject DustSliderHolder { get; private set; }
        
        public Dictionary<DustTypeId, GameObject> Sliders { get; } = new Dictionary<DustTypeId, GameObject>();

        private void OnEnable()
        {
            DustManager.OnDustUnlocked += OnDustUnlocked;
            // Subscribed only while enabled, so a load that happens while the component is
            // disabled does not rebuild the sliders.
            SaveManager.OnLoadEvent += OnLoad;
        }
        
        private void OnDisable()
        {
            DustManager.OnDustUnlocked -= OnDustUnlocked;
            SaveManager.OnLoadEvent -= OnLoad;
        }

        private void OnLoad()
        {
            StartCoroutine(DelayedLoad());
        }

        private IEnumerator DelayedLoad()
        {
            yield return new WaitForEndOfFrame();
            
            CreateDustSliders();
        }

        private void OnDustUnlocked(DustSO dustSo)
        {
            // Unknown ids are ignored, including unlocks that arrive before the first rebuild has
            // filled the dictionary.
            if (Sliders.TryGetValue(dustSo.dustTypeId, out var slider))
            {
                slider.SetActive(true);
            }
        }

        private void CreateDustSliders()
        {
            // Existing slider objects and their entries are removed before rebuilding.
            DustSliderHolder.transform.DestroyAllChildren();
            Sliders.Clear();
            
            foreach (DustSO dustSo in dustManager.DustTypesInGame)
            {
                GameObject slider = Instantiate(dustLumpSliderPrefab, DustSliderHolder.transform, false);
                slider.GetComponent<DustSliderController>().SetDustOptions(dustSo);
                if (!dustSo.unlocked)
                {
                    slider.SetActive(false);
                }
                // Dictionary.Add throws on a repeated key, so each entry in DustTypesInGame needs
                // a distinct dustTypeId.
                Sliders.Add(dustSo.dustTypeId, slider);
            }
        }
        
        public void OnPrestige()
        {
            foreach ((DustTypeId id, GameObject slider) in Sliders)
            {
                // Hides sliders whose type is locked again, as well as showing the unlocked ones.
                slider.SetActive(dustManager.GetDustSOById(id).unlocked);
            }
        }
    }
}
