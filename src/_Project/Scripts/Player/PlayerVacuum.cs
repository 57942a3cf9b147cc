/*
 * Keeps the player's equipped vacuum prefab spawned under a child holder object and announces
 * equip changes and on/off toggles. Awake creates the holder and Start equips whatever
 * VacuumManager reports. Each call to SetCurrentVacuum destroys the holder's children, spawns the
 * new prefab, moves vacuumPivot's pivot by the asset's pivotOffset and raises
 * OnPlayerVacuumChanged. CurrentVacuumInstance pairs the asset with the spawned prefab's
 * AttractPointController.
 */
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Vacuums;
using UnityEngine;

namespace _Project.Scripts.Player
{
    public class PlayerVacuum : MonoBehaviour
    {
        [SerializeField]
        private RectTransform vacuumPivot;
        
        private GameObject vacuumHolder;

        public VacuumInstance CurrentVacuumInstance { get; private set; }

        #region VacuumEnabled
        private bool vacuumEnabled = true;

        public delegate void PlayerVacuumToggledEvent(bool isOn);

        public event PlayerVacuumToggledEvent OnPlayerVacuumToggled;
        public event System.Action<VacuumId> OnPlayerVacuumChanged;

        public bool VacuumEnabled
        {
            get => vacuumEnabled;
            // Stores the value and raises OnPlayerVacuumToggled with it, even when it equals the
            // old value.
            set => OnPlayerVacuumToggled?.Invoke(vacuumEnabled = value);
        }
        #endregion


        private void Awake()
        {
            vacuumHolder = new GameObject("VacuumHolder");
            vacuumHolder.transform.SetParent(transform);
            vacuumHolder.transform.localScale = Vector3.one;
        }

        private void Start()
        {
            SetCurrentVacuum(FindObjectOfType<VacuumManager>().GetEquippedVacuum());
        }

        public void SetCurrentVacuum(VacuumSO vacuumSO)
        {
            ClearHolder();
            SpawnVacuumPrefab(vacuumSO);
            // Example: a pivotOffset of (0.1, -0.2) gives a pivot of (0.6, 0.3), while
            // SpawnVacuumPrefab moved the prefab's local position by (-0.1, 0.2).
            vacuumPivot.pivot = new Vector2(0.5f, 0.5f) + vacuumSO.pivotOffset;
            OnPlayerVacuumChanged?.Invoke(vacuumSO.id);
        }

        private void SpawnVacuumPrefab(VacuumSO vacuumSO)
        {
            var prefabInstance = Instantiate(vacuumSO.gamePrefab, vacuumHolder.transform);
            prefabInstance.transform.localPosition -= new Vector3(vacuumSO.pivotOffset.x, vacuumSO.pivotOffset.y, 0);
            // GetComponent searches only the prefab root, so the controller is null if the root
            // lacks one.
            CurrentVacuumInstance = new VacuumInstance
            {
                VacuumSO = vacuumSO,
                AttractPointController = prefabInstance.GetComponent<AttractPointController>()
            };
        }

        private void ClearHolder()
        {
            foreach (Transform child in vacuumHolder.transform)
            {
                // Destroy is deferred to the end of the frame, so removing children while
                // iterating works, and the old prefab still exists until then.
                Destroy(child.gameObject);
            }
        }

        public struct VacuumInstance
        {
            public VacuumSO VacuumSO;
            public AttractPointController AttractPointController;
        }
    }
}
