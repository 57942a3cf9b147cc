/*
 * Handles a completed purchase forwarded by Purchaser: the roofs-and-walls ID unlocks that world
 * in the assigned grid, the remove-ads ID hides and disables the banner and destroys the
 * remove-ads button, and any other ID goes to analytics as a flow error.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class PurchaseListener : MonoBehaviour
{
    public WorldsGrid worldsGrid;

    public void OnComplete(String productId)
    {
        // With worldsGrid unassigned, the roofs-and-walls ID fails this test and the RemoveAds
        // test, ending in the else branch where it is reported as unknown.
        if (Products.WorldRoofsAndWalls.Equals(productId) && worldsGrid)
        {
            worldsGrid.UnlockWorldRoofsAndWalls();
        }
        else if (Products.RemoveAds.Equals(productId))
        {
            GameObject removeAdsButton = Objects.FindByName(Objects.Ads.RemoveAdsButton);
            GameObject banner = Objects.FindByName(Objects.Ads.BannerName);
            if (banner && banner.GetComponent<AdsBanner>())
            {
                AdsBanner adsBanner = banner.GetComponent<AdsBanner>();
                adsBanner.Hide();
                adsBanner.Disable();
            }
            
            if (removeAdsButton)
            {
                Destroy(removeAdsButton);
            }
        }
        else
        {
            AnalyticsManager.PurchaserFlowError($"Unknown product ID: {productId}");
        }
    }
}
