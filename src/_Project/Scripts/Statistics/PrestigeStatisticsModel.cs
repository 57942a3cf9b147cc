/*
 * Save model for prestige statistics, reusing every field of BaseStatisticsModel.
 */
namespace _Project.Scripts.Statistics
{
    internal class PrestigeStatisticsModel : BaseStatisticsModel {}
}
