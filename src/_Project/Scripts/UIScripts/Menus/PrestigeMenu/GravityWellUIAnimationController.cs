/*
 * Keeps a stream of currency icons spiraling into the gravity well while the prestige menu is
 * shown. Start finds the DustManager and spawns an initial burst of five, and OnEnable starts a
 * coroutine that adds one more every 0.2 seconds. Each icon shows an unlocked dust type or money
 * and starts on a random point of a wide upper arch. Update moves and spins each icon toward
 * animationHolder until it is close enough to be removed. OnDisable stops the spawning and
 * destroys every icon.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.PrestigeMenu
{
    public class GravityWellUIAnimationController : MonoBehaviour
    {
        [SerializeField] private Sprite moneySprite;
        public Transform animationHolder;
        
        /// <summary>
        /// The radius falls between 250 and 350, so icons start on a ragged band rather than on one
        /// curve.
        /// </summary>
        private static float RandomArchOffset => ArchRadius - Random.Range(0, ArchOffsetVariability);
        
        private const float ArchRadius = 350f;
        private const float ArchOffsetVariability = 100f;
        
        private const float Speed = 1.2f;
        private const float RotationSpeed = 100f;
        
        private const float InitialSpawn = 5;
        private const float SpawnRate = 0.2f;
                
        private DustManager dustManager;
        private readonly List<GameObject> dustTransforms = new();
        private Coroutine coroutine;

        private void Start()
        {
            dustManager = FindObjectOfType<DustManager>();
            for (var i = 0; i < InitialSpawn; i++)
            {
                SpawnCurrencyEntity();
            }
        }

        private void OnEnable()
        {
            coroutine = StartCoroutine(Spawner());
        }

        private void OnDisable()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);
            
            // The list is cleared too, so Update does not touch destroyed objects after the
            // component is enabled again.
            animationHolder.DestroyAllChildren();
            dustTransforms.Clear();
        }

        private IEnumerator Spawner()
        {
            var waitForSeconds = new WaitForSeconds(SpawnRate);
            while (true)
            {
                yield return waitForSeconds;
                SpawnCurrencyEntity();
            }
        }

        private void SpawnCurrencyEntity()
        {
            // Money is always a candidate, so the list is never empty even when no dust type is
            // unlocked.
            var sprites = dustManager.DustTypesInGame.Where(so => so.unlocked).Select(so => so.icon).Concat(new[] { moneySprite}).ToList();
            var sprite = sprites.ElementAt(Random.Range(0, sprites.Count));

            var dustIcon = new GameObject("DustLump", typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
            dustIcon.transform.SetParent(animationHolder, false);
            dustIcon.GetComponent<Image>().sprite = sprite;

            var rectTransform = dustIcon.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(40, 40);
            rectTransform.localScale = new Vector3(1, 1, 1);
            rectTransform.localRotation = Quaternion.identity;
        
            // An angle from 0 to π keeps spawns on the upper half, and x is stretched 1.5 times;
            // for example, radius 300 at angle 0 gives (450, 0).
            var angle = Random.Range(0, Mathf.PI);
            var x = RandomArchOffset * Mathf.Cos(angle) * 1.5f;
            var y = RandomArchOffset * Mathf.Sin(angle);
            rectTransform.localPosition = new Vector3(x, y, 0);
            
            dustTransforms.Add(dustIcon);
        }

        private void Update()
        {
            // Iterates over a copy because icons that arrive are removed from the list inside the
            // loop.
            foreach (var entity in dustTransforms.ToList())
            {
                entity.transform.position = Vector3.MoveTowards(entity.transform.position, animationHolder.position, Speed * Time.deltaTime);
                entity.transform.Rotate(Vector3.forward, RotationSpeed * Time.deltaTime);

                if (Vector3.Distance(entity.transform.position, animationHolder.position) >= 0.1f) continue;

                dustTransforms.Remove(entity);
                Destroy(entity);
            }
        }
    }
}
