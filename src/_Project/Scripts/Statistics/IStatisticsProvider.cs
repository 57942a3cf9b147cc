/*
 * Contract for a titled source of statistic entries, each an IdObject of two strings.
 */
using System.Collections.Generic;
using _Project.Scripts.Utils;

namespace _Project.Scripts.Statistics
{
    public interface IStatisticsProvider
    {
        public string GetTitle();

        public IEnumerable<IdObject<string, string>> GetStatistics();
    }
}
