/*
 * Shows the upgrade rows of one dust type's shop plus a tab for each unlocked dust type. SetMenu
 * stores the dust, rebuilds the tabs and loads rows for the shop whose id is that dust's
 * dustTypeId, and each row is given the stored dust. Tabs are also rebuilt on enable and whenever
 * DustManager reports a newly unlocked dust; clicking a tab asks MenuManager to open that dust's
 * menu.
 */
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    public class DustUpgradeMenu : UpgradeMenu<UpgradeRow>, IPrestigeable
    {
        public GameObject dustTabItemPrefab;
        public Transform tabs;

        /// <summary>
        /// Null until SetMenu or a tab click sets it; RowAdded passes it to every row.
        /// </summary>
        private DustSO dustType;
        private MenuManager menuManager;

        public DustSO CurrentDustSo => dustType;

        protected override void Awake()
        {
            base.Awake();
            menuManager = FindObjectOfType<MenuManager>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            CreateTabs();

            DustManager.OnDustUnlocked += OnDustUnlocked;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            DustManager.OnDustUnlocked -= OnDustUnlocked;
        }

        private void OnDustUnlocked(DustSO unlockedDust)
        {
            CreateTabs();
        }

        public void SetMenu(DustSO dustSo)
        {
            // Must be assigned before SetUpgrades, since SetUpgrades calls RowAdded, which reads
            // it for each row.
            dustType = dustSo;
            CreateTabs();
            SetUpgrades(dustType.dustTypeId);
        }

        private void CreateTabs()
        {
            foreach (Transform child in tabs)
            {
                // Destroy takes effect at the end of the frame, so the old tabs stay beside the
                // new ones until then.
                Destroy(child.gameObject);
            }

            foreach (var dustSo in FindObjectOfType<DustManager>().DustTypesInGame.Where(so => so.unlocked))
            {
                var tab = Instantiate(dustTabItemPrefab, tabs, false);
                tab.GetComponentInChildren<SpriteStack>().UpdateColors(dustSo);

                tab.GetComponent<Button>().onClick.AddListener(() =>
                {
                    dustType = dustSo;
                    menuManager.OpenDustMenu(dustType.dustTypeId);
                });

                // The hotkey id is the enum name of the dust type.
                tab.GetComponentInChildren<HotkeyUILabel>().HotkeyId = dustSo.dustTypeId.ToString();
            }
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            row.SetUpgrade(shopItem as UpgradeItem, dustType);
        }

        public void OnPrestige()
        {
        }
    }
}
