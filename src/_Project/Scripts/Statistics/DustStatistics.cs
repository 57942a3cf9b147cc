/*
 * Per-dust-type counts; being a struct, each dictionary read yields a copy.
 */
namespace _Project.Scripts.Statistics
{
    public struct DustStatistics
    {
        public double ParticlesCollected { get; set; }
        public double DustLumpsCollected { get; set; }
    }
}
