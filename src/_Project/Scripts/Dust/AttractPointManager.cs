/*
 * Gathers the attract points the dust system reacts to: the player vacuum's points, rebuilt with
 * stats from the current VacuumSO, and the points supplied by AVAManager. Every public query
 * returns an empty list while PrestigeManager.IsPrestiging is set. The AVAManager is found in
 * Start, so the AVA queries depend on Start having run first. In play mode the combined list is
 * drawn as gizmos through AttractPointUtil.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.AVA;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Vacuums;
using UnityEngine;

namespace _Project.Scripts.Dust
{
    public class AttractPointManager : MonoBehaviour
    {
        [SerializeField] private PlayerVacuum playerVacuum;

        private AVAManager avaManager;
        
        private VacuumSO VacuumSo => playerVacuum.CurrentVacuumInstance.VacuumSO;

        private void Start()
        {
            avaManager = FindObjectOfType<AVAManager>();
        }

        /// <summary>
        /// Player points are added only while playerVacuum.VacuumEnabled holds; AVA points are
        /// always appended after them.
        /// </summary>
        public List<AttractPoint> GetAllAttractionPoints()
        {
            if (PrestigeManager.IsPrestiging)
            {
                return new List<AttractPoint>();
            }

            var attractPoints = new List<AttractPoint>();

            if (playerVacuum.VacuumEnabled)
                attractPoints.AddRange(GetPlayerAttractionPoints());
            attractPoints.AddRange(GetAVAAttractionPoints());

            return attractPoints;
        }

        /// <summary>
        /// Position, forward and axis come from the current vacuum instance's controller, and
        /// width, granularity, radius, force and angle come from its VacuumSO. enabled is 1 or 0
        /// from the component's own enabled flag, which is separate from the VacuumEnabled check in
        /// GetAllAttractionPoints.
        /// </summary>
        public IEnumerable<AttractPoint> GetPlayerAttractionPoints() =>
            !PrestigeManager.IsPrestiging ? playerVacuum.CurrentVacuumInstance.AttractPointController.GetAttractPoints().Select(attractPoint => new AttractPoint{
                position = attractPoint.position,
                forward = attractPoint.forward,
                attractionAxis = attractPoint.attractionAxis,
                attractionAxisLength = VacuumSo.width,
                attractionAxisGranularity = VacuumSo.granularity,
                attractionRadius = VacuumSo.attractRadius,
                attractionForce = VacuumSo.attractForce,
                attractionAngle = VacuumSo.angle,
                enabled = playerVacuum.enabled ? 1 : 0
            }) : new List<AttractPoint>();

        public IEnumerable<AttractPoint> GetAVAAttractionPoints() =>
            !PrestigeManager.IsPrestiging  ? avaManager.GetAVAAttractionPoints() : new List<AttractPoint>();

        public IEnumerable<AttractPoint> GetEnabledAttractionPoints()
        {
            // Keeps only the points whose enabled field equals 1, which
            // GetEnabledAttractionPoints' callers rely on.
            return !PrestigeManager.IsPrestiging ? GetAllAttractionPoints().Where(attractPoint => attractPoint.enabled == 1) : new List<AttractPoint>();
        }

        private void OnDrawGizmos()
        {
            // Drawing is limited to play mode, because outside it Start has not assigned
            // avaManager.
            if (!Application.isPlaying) return;

            AttractPointUtil.VisualizeAttractPoints(GetAllAttractionPoints());
        }
    }
}
