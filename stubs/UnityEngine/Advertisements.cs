// Stand-in for UnityEngine.Advertisements (Unity Ads, banner API): no ad is fetched; showing a banner prints
// "[ad] <placement>" to Host.Out. The game starts the ads SDK through UnityEngine.Monetization.Initialize,
// the same SDK, so a placement is ready once that has been called.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return UnityEngine.Monetization.Monetization.isInitialized;
        }

        public static class Banner
        {
            public static void Show(string placementId)
            {
                Host.Out.WriteLine("[ad] " + placementId);
            }

            public static void Hide(bool destroy)
            {
                Host.Out.WriteLine("[ad] banner hidden");
            }
        }
    }
}
