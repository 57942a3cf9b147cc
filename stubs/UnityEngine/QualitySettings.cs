// Stand-in for UnityEngine's QualitySettings: the values the games set, kept.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
