/*
 * Shows how many prestige tokens the player would receive and runs the prestige sequence once the
 * player confirms. OnEnable looks up the managers and refreshes the token text every 0.1 seconds.
 * The button requires at least 20 tokens and a confirmation, and then ConfirmedPrestige starts. It
 * calls TriggerPrePrestige, stops the idle well animation and plays the overlay animation. Next it
 * flies dust and money lumps from their HUD sliders into the well while draining those currencies,
 * and flies tokens from the well to the token slider. Finally it fades the overlay, calls
 * TriggerPrestige and destroys the menu.
 */
using System;
using System.Collections;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.SoundScripts.Effects;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.UIScripts.Sliders;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.PrestigeMenu
{
    public class PrestigeMenuController : MonoBehaviour
    {
        // Moving to the slider (Left is negative, down is negative)
        [SerializeField] public Vector2 sliderOffset = new(-1.16f, -0.21f);
        
        // Moving the prefab to more centered
        [SerializeField] public Vector2 centerOffset = new(0, 1);

        [SerializeField] private TextMeshProUGUI prestigeText;
        [SerializeField] private TextMeshProUGUI prestigeNextTokenText;
        [SerializeField] private Image gravityWellImage;
        [SerializeField] private Image gravityWellAnimationImage;
        
        [Header("Animation Fields")]
        [SerializeField] private GameObject overlay;
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject dustLumpPrefab;
        [SerializeField] private GameObject tokenPrefab;
        /// <summary>
        /// Parent for both the lump and the token entities; its child count reaching zero marks the
        /// end of each flight phase.
        /// </summary>
        [FormerlySerializedAs("dustLumpHolder")] [SerializeField] private Transform prefabHolder;
        [SerializeField] private Sprite moneySprite;

        private PrestigeManager prestigeManager;
        private DustManager dustManager;
        private HUDController hudController;
        private CurrencyManager currencyManager;

        private void OnEnable()
        {
            prestigeManager = FindObjectOfType<PrestigeManager>();
            dustManager = FindObjectOfType<DustManager>();
            hudController = FindObjectOfType<HUDController>();
            currencyManager = FindObjectOfType<CurrencyManager>();
            
            UpdatePrestigeText();
            // A new refresh loop starts on each enable, and Unity stops it when the GameObject is
            // deactivated or destroyed.
            StartCoroutine(Every100Ms());
        }

        public void OnPrestigeButtonPressed()
        {
            // The check uses the fractional value, so 19.9 tokens is refused.
            if (prestigeManager.CalculatePrestigeTokens() < 20)
            {
                NotificationManager.PublishNotification("You need at least 20 tokens to prestige.", 3f);
                return;
            }

            var dialog = ConfirmationDialogCreator.CreateDialog("Are you sure?");
            dialog.OnConfirm += () => StartCoroutine(ConfirmedPrestige());
        }

        private IEnumerator Every100Ms()
        {
            var waitForSeconds = new WaitForSeconds(0.1f);
            while (true)
            {
                yield return waitForSeconds;
                UpdatePrestigeText();
            }
        }

        private void UpdatePrestigeText()
        {
            var tokens = prestigeManager.CalculatePrestigeTokens();
            prestigeText.text =
                $"You will get {NumberNotationManager.Instance.FormatNumber(Math.Floor(tokens), "N0")} <sprite name=\"CompressedDustToken\">";
            // This is the fraction left to the next whole token: 12.3 tokens shows 12 above and
            // 70% here, while an exact 12.0 shows 100%.
            var next = 1 - tokens % 1;
            prestigeNextTokenText.text = $"{Math.Round(next * 100)}% till the next token <sprite name=\"CompressedDustToken\">";
        }
        
        private IEnumerator ConfirmedPrestige()
        {
            yield return new WaitForEndOfFrame();
            
            prestigeManager.TriggerPrePrestige();
            FindObjectOfType<GravityWellUIAnimationController>().enabled = false;
            gravityWellImage.enabled = false;

            overlay.SetActive(true);
            // Waits until the current state on layer 0 has played through once, then disables the
            // Animator so it stops driving the overlay.
            yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
            animator.enabled = false;
            
            yield return DustMoneyToWellAnimation();
            yield return WellToTokenSliderAnimation();
            yield return FadeOverlay();

            // The actual prestige runs last, after the animations that still read the currency and
            // token values from before the prestige.
            prestigeManager.TriggerPrestige();
            Destroy(gameObject);
            yield return null;
        }

        private IEnumerator DustMoneyToWellAnimation()
        {
            var dustTypes = dustManager.DustTypesInGame.Where(d => d.unlocked).ToList();
            var currencies = dustTypes.Select(so => so.dustTypeId).Cast<Enum>().Concat(new Enum[] { CurrencyId.Money }).ToList();
            // copy needed as stored currency is modified during the animation
            var storedCurrencyCopy = currencies.ToDictionary(id => id, id => currencyManager.GetCurrencyContainer(id).CurrencyAmount);
            // Scale reference for every currency, money included, at least 1 so empty dust does not
            // divide 0 by 0. First() throws if no dust type is unlocked.
            var maxStoredLumps = Math.Max(1, dustTypes.OrderByDescending(so => so.StoredLumps).First().StoredLumps);
            // The number of lumps for each currency scales with its stored amount against the
            // largest dust pile and is clamped to 5..30: an amount equal to that maximum gives 30,
            // zero gives 5, and money far above it also caps at 30.
            var currencyEntitiesToSpawn = currencies.ToDictionary(id => id, id => Math.Clamp(30 * (storedCurrencyCopy[id] / maxStoredLumps), 5, 30));
            var icons = currencies.ToDictionary(currencyId => currencyId, currencyId => currencyId.IsType<DustTypeId>() ? dustManager.GetDustSOById((DustTypeId)currencyId).icon : moneySprite);

            var soundEffect = FindObjectOfType<SpawnablePickupSoundEffectPlayer>();

            for (var i = 0; i < 30; i++)
            {
                foreach (var (currencyId, count) in currencyEntitiesToSpawn)
                {
                    // Lumps spawn while i is at most count, so a count of 5 yields six lumps (i
                    // from 0 to 5), and a count of 30 yields thirty because i stops at 29.
                    if (i > count) continue;

                    var spawnedEntity = Instantiate(dustLumpPrefab, prefabHolder).GetComponent<AnimatedWellEntity>();

                    // Dust sliders come from the HUD lookup, and money is searched among the
                    // siblings of the dust slider holder. Equals compares the boxed enum values,
                    // where == would compare references.
                    var slider = currencyId.IsType<DustTypeId>() ? hudController.Sliders[(DustTypeId)currencyId].transform :
                        hudController.DustSliderHolder.transform.parent.Cast<Transform>().FirstOrDefault(t => t.TryGetComponent<CurrencySliderController>(out var controller) && controller.currencyId.Equals(currencyId));

                    // When no slider is found, this entry skips both the positioning and the
                    // drain.
                    if (slider == null)
                    {
                        Log.Error($"Could not find slider for currency {currencyId}.");
                        continue;
                    }

                    spawnedEntity.SetPositions(slider.position + new Vector3(sliderOffset.x, sliderOffset.y), gravityWellAnimationImage.transform.position + new Vector3(centerOffset.x, centerOffset.y));
                    spawnedEntity.SetImage(icons[currencyId]);
                    spawnedEntity.SetSoundEffect(soundEffect);
                    var amount = currencyManager.GetCurrencyContainer(currencyId).CurrencyAmount;
                    // Each lump removes stored/count from the live amount, floored at zero so the
                    // extra lump from the inclusive bound cannot push it below zero.
                    currencyManager.GetCurrencyContainer(currencyId).CurrencyAmount = Math.Max(0, amount - (storedCurrencyCopy[currencyId] / count));
                }

                yield return new WaitForSeconds(0.1f);
            }

            // Entities destroy themselves on arrival, so an empty holder means every lump has
            // reached the well.
            yield return new WaitUntil(() => prefabHolder.childCount == 0);
        }

        private IEnumerator WellToTokenSliderAnimation()
        {
            var amountOfTokens = Math.Floor(prestigeManager.CalculatePrestigeTokens());
            // One icon per hundred tokens, clamped to 10..40: 2500 tokens gives 25 icons, 500
            // gives 10 and 10000 gives 40.
            var tokensToSpawn = Math.Floor(Math.Clamp(amountOfTokens / 100, 10, 40));
            var startPosition = gravityWellAnimationImage.transform.position + new Vector3(0, 1);
            var targetSlider = hudController.DustSliderHolder.transform.parent.Cast<Transform>().FirstOrDefault(
                t => t.TryGetComponent<CurrencySliderController>(out var controller) && controller.currencyId == CurrencyId.CompressedDustTokens);

            if (targetSlider == null)
            {
                Debug.LogError("Could not find token slider.");
                yield break;
            }
            
            var sliderController = targetSlider.GetComponent<CurrencySliderController>();
            var endPosition = targetSlider.position + new Vector3(sliderOffset.x, sliderOffset.y);
            var soundEffect = FindObjectOfType<TokenPickupSoundEffectPlayer>();
            // With 2500 tokens spread over 25 icons, each arrival adds 100 to the displayed count.
            var tokenIncrement = amountOfTokens / tokensToSpawn;
            var tokensOnSlider = sliderController.CurrencyContainer.CurrencyAmount;
                        
            for (var i = 0; i < tokensToSpawn; i++)
            {
                var spawnedEntity = Instantiate(tokenPrefab, prefabHolder).GetComponent<AnimatedWellEntity>();
                spawnedEntity.SetPositions(startPosition, endPosition);
                spawnedEntity.SetSoundEffect(soundEffect);
                // All callbacks share the captured tokensOnSlider, so the slider text counts up
                // from the current amount to the current amount plus amountOfTokens; only the text
                // changes, not the container.
                spawnedEntity.EntityDestroyedAction += () => sliderController.sliderText.text =
                    NumberNotationManager.Instance.FormatNumber(tokensOnSlider += tokenIncrement, "N0");
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitUntil(() => prefabHolder.childCount == 0);
        }

        private IEnumerator FadeOverlay()
        {
            // Remembers each image's starting alpha so that every 0.1 s step removes a tenth of
            // it, which fades all images together in about ten steps.
            var images = overlay.GetComponentsInChildren<Image>().ToDictionary(image => image, image => image.color.a);
            
            // The loop ends once every image's alpha is at or below zero; an image that started
            // transparent never holds it up.
            while (images.Keys.Any(image => image.color.a > 0))
            {
                foreach (var (image, alpha) in images)
                {
                    var fadeAmount = alpha * 0.1f;
                    var color = image.color;
                    color.a -= fadeAmount;
                    image.color = color;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
