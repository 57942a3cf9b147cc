/*
 * Plain data holder for manager state: a slot count, free-manager counts per manager type, and a
 * list of managers.
 */
using System.Collections.Generic;

namespace _Project.Scripts.Features.Managers.Models
{
    public class ManagerInformationModel
    {
        public int Slots { get; set; }

        public Dictionary<ManagerType, int> FreeManagers { get; set; } = new();

        public List<ManagerModel> Managers { get; set; } = new();
    }
}
