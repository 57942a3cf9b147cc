/*
 * Floating text that shows a given string and removes itself once its animation has played.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner.Lumps
{
    public class FloatingLumpTextComponent : MonoBehaviour
    {
        [SerializeField] private TextMeshPro text;
        [SerializeField] private Animator animator;

        /// <summary>
        /// Start runs as a coroutine, waiting for the length of the animator's current state on
        /// layer 0 before destroying the object.
        /// </summary>
        private IEnumerator Start()
        {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
            Destroy(gameObject);
        }

        public void SetText(string text)
        {
            this.text.text = text;
        }
    }
}
