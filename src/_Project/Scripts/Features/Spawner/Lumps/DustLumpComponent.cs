/*
 * Collectible dust lump whose dust asset and floating-text parent are set by the spawner. When
 * collected, it adds the current lump multiplier for its dust type to that asset's stored lumps.
 * It then shows a floating number with the type's font icon.
 */
using _Project.Scripts.Logic;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.UIScripts.Numbers;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner.Lumps
{
    public class DustLumpComponent : AbstractSpawnable
    {
        [SerializeField] private GameObject floatingTextPrefab;
        private Transform textHolder;
        private DustSO dustType;
        private GameStats gameStats;

        protected override void Start()
        {
            base.Start();
            gameStats = FindObjectOfType<GameStats>();
        }

        /// <summary>
        /// Keeps the highest value seen in the shared static LumpSpawner.MaxSpeed; lower or equal
        /// values leave it unchanged.
        /// </summary>
        private void RecordVelocity(float lumpRigidbodyVelocity)
        {
            if (lumpRigidbodyVelocity <= LumpSpawner.MaxSpeed)
                return;
            LumpSpawner.MaxSpeed = lumpRigidbodyVelocity;
        }

        protected override void OnCollected()
        {
            var lumpMultiplier = gameStats.ComputedDustStats[dustType.dustTypeId].LumpVacuumedMultiplier;
            dustType.StoredLumps += lumpMultiplier;

            // The text is spawned at the lump's world position, then parented to the text holder
            // and scaled to match the lump.
            var floatingText = Instantiate(floatingTextPrefab, transform.position, Quaternion.identity);
            floatingText.transform.SetParent(textHolder);
            floatingText.transform.localScale = transform.localScale;
            floatingText.GetComponentInChildren<FloatingLumpTextComponent>()
                .SetText(
                    $"{NumberNotationManager.Instance.FormatNumber(lumpMultiplier, "N0")}<sprite name=\"{dustType.dustTypeId}FontIcon\">");
        }

        /// <summary>
        /// Must be called before collection, since OnCollected reads dustType; LumpSpawner.OnSpawn
        /// does this right after spawning.
        /// </summary>
        public void SetDustType(DustSO dustType)
        {
            this.dustType = dustType;
            spriteRenderer.sprite = dustType.icon;
        }

        public void SetTextParent(Transform textHolder)
        {
            this.textHolder = textHolder;
        }
    }
}
