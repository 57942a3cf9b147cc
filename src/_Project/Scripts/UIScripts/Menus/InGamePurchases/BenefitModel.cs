/*
 * Display and state data for one in-game-purchase benefit: its id, owning pack, text, an array of
 * icon sprite entries and an unlocked flag.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.UIScripts.SpriteUtil;

namespace _Project.Scripts.UIScripts.Menus.InGamePurchases
{
    public struct BenefitModel
    {
        public Id.IGPBenefitId Id;
        public Id.IGPShopItemId PackId;
        public string Title;
        public string Description;
        public SpriteWrapper[] Icon;
        public bool Unlocked;
    }
}
