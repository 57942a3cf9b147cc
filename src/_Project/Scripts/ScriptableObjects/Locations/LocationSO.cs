using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.ScriptableObjects.Locations
{
    /// <summary>
    /// One location the player can teleport to, with the dust types that spawn there. The assets
    /// are loaded from Resources/Locations.
    /// </summary>
    [CreateAssetMenu(fileName = "Location", menuName = "ScriptableObjects/Location")]
    public class LocationSO : ScriptableObject
    {
        public LocationId locationId;
        public Sprite icon;
        /// <summary>
        /// A dust type may be listed in several locations.
        /// </summary>
        public List<DustTypeId> dustTypeIds;
    }
}
