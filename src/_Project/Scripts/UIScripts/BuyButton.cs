using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;

namespace _Project.Scripts.UIScripts
{
    /// <summary>
    /// Sits on a shop buy button. While its item is locked and names what it needs, an overlay
    /// covers the button with those sprites and its hover text says what to do.
    /// </summary>
    public class BuyButton : MonoBehaviour
    {
        [SerializeField] private GameObject requiredOverlay;
        [SerializeField] private SpriteStack requiredOverlaySpriteStack;
        [SerializeField] private SingleLineHoverPanelInstantiator requiredOverlayHover;

        private ShopItem shopItem;

        /// <summary>
        /// The callers refresh the overlay themselves right after, once their own state is set.
        /// </summary>
        public void SetShopItem(ShopItem item)
        {
            shopItem = item;
        }

        public void UpdateRequiredOverlay()
        {
            // An unlocked item never shows the overlay, even when its sprite lookup still answers.
            var sprites = shopItem.Unlocked() ? null : shopItem.RequiredOverlaySpriteStack();
            var show = sprites?.Length > 0;

            requiredOverlay.SetActive(show);
            if (!show) return;

            requiredOverlaySpriteStack.ShowStack(sprites);
            requiredOverlayHover.Text = shopItem.RequiredOverlayHover();
        }
    }
}
