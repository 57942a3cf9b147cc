/*
 * Lists the in-game-purchase benefits. Start builds a fixed list of benefit models, then a
 * coroutine creates one row per benefit and, after layout has run, gives every row's title the
 * width of the widest one so the columns line up. Icons are matched to benefits by id from the
 * serialized list, and the lock state is left false here for each row to work out itself. A
 * separate handler opens another menu through the scene's MenuManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPBenefitsMenu
{
    public class IGPBenefitMenuController : MonoBehaviour
    {
        public GameObject rowPf;
        public Transform contentContainer;
        public List<IdSpriteWrapper<IGPBenefitId>> benefitIcons;

        private readonly List<IGPBenefitRowController> rows = new List<IGPBenefitRowController>();
        private List<BenefitModel> benefits;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so the nested CreateRows can wait for
        /// the end of the frame before measuring.
        /// </summary>
        private IEnumerator Start()
        {
            SetBenefits();
            yield return CreateRows();
        }

        private IEnumerator CreateRows()
        {
            // Rows are built only once; a second call yields nothing and leaves the existing rows
            // as they are.
            if (rows.Count != 0) yield break;
            
            foreach (var benefit in benefits)
            {
                IGPBenefitRowController controller =
                    Instantiate(rowPf, contentContainer, false).GetComponent<IGPBenefitRowController>();
                controller.SetBenefit(benefit);
                rows.Add(controller);
            }

            // A title has no measured width until the layout pass has run, so measuring right
            // after instantiation would read sizes that are not yet final.
            yield return new WaitForEndOfFrame();

            // Folds over the rows keeping the largest width, starting from 0; widths 120, 180 and
            // 150 give 180, which all three rows then use.
            var maxWidth = rows.Aggregate(0f, (current, row) => Mathf.Max(current, row.GetTitleWidth()));

            rows.ForEach(row => row.SetTitleWidth(maxWidth));
        }

        private void SetBenefits()
        {
            benefits = new List<BenefitModel>()
            {
                GetBenefitModel(IGPBenefitId.DustMultiplierEnthusiast, IGPShopItemId.VacuumEnthusiast,
                    "+100% Dust Multiplier", "All vacuumed dust particles and lumps are increased by 100%!"),
                GetBenefitModel(IGPBenefitId.PrestigeTokenMultiplierEnthusiast, IGPShopItemId.VacuumEnthusiast,
                    "+100% Prestige Tokens",
                    "All prestige tokens are increased by 100%!"),
                GetBenefitModel(IGPBenefitId.OfflineTimeMultiplierEnthusiast, IGPShopItemId.VacuumEnthusiast,
                    "+50% Offline Time",
                    "Offline time is increased by 50%!"),
                GetBenefitModel(IGPBenefitId.DustBuildupMultiplierEnthusiast, IGPShopItemId.VacuumEnthusiast,
                    "+50% Dust Buildup",
                    "Dust buildup is increased by 50%!"),

                GetBenefitModel(IGPBenefitId.DustMultiplierExpert, IGPShopItemId.VacuumExpert,
                    "+300% Dust Multiplier", "All vacuumed dust particles and lumps are increased by 300%!"),
                GetBenefitModel(IGPBenefitId.PrestigeTokenMultiplierExpert, IGPShopItemId.VacuumExpert,
                    "+200% Prestige Tokens",
                    "All prestige tokens are increased by 200%!"),
                GetBenefitModel(IGPBenefitId.OfflineTimeMultiplierExpert, IGPShopItemId.VacuumExpert,
                    "+150% Offline Time",
                    "Offline time is increased by 150%!"),
                GetBenefitModel(IGPBenefitId.DustBuildupMultiplierExpert, IGPShopItemId.VacuumExpert,
                    "+100% Dust Buildup",
                    "Dust buildup is increased by 100%!"),
                GetBenefitModel(IGPBenefitId.DustValueMultiplierExpert, IGPShopItemId.VacuumExpert,
                    "+100% Dust Value",
                    "All dust lumps sell for 100% more!"),
                GetBenefitModel(IGPBenefitId.Gutter, IGPShopItemId.VacuumExpert, "Dust Gutter",
                    "Tons of particles and lumps are shot off the screen! The gutter captures all of that otherwise wasted dust!"),
            };
        }

        private BenefitModel GetBenefitModel(IGPBenefitId id, IGPShopItemId packId, string title, string description)
        {
            // The icon comes from the first serialized entry with a matching id and is null when
            // none matches; Unlocked starts false and is recomputed by the row in SetBenefit.
            return new BenefitModel()
            {
                Id = id,
                PackId = packId,
                Title = title,
                Description = description,
                Icon = benefitIcons.Find(icon => icon.id == id)?.sprites,
                Unlocked = false,
            };
        }

        public void OnPacksButtonClicked(MenuSO menuSO)
        {
            FindObjectOfType<MenuManager>().OpenMenuVoid(menuSO);
        }
    }
}
