// Stand-in for UnityEngine.Monetization (Unity Ads, placement content API): Initialize starts nothing remote;
// every placement is ready once initialised and its content is a video that is "shown" by printing
// "[ad] <placement>" to Host.Out. No ad is fetched.
namespace UnityEngine.Monetization
{
    public static class Monetization
    {
        public static string version => "3.0.0";

        internal static bool isInitialized;

        internal static void Reset()
        {
            isInitialized = false;
        }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return isInitialized ? new ShowAdPlacementContent(placementId) : null;
        }
    }

    public class PlacementContent
    {
        internal readonly string placementId;

        internal PlacementContent(string placementId)
        {
            this.placementId = placementId;
        }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId)
        {
        }

        public void Show()
        {
            Host.Out.WriteLine("[ad] " + placementId);
        }
    }
}
