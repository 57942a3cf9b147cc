/*
 * Creates a child object that carries a copy of this object's sprite, drawn with the configured
 * material, to act as a drop shadow. Start builds the child once, and LateUpdate keeps it at a
 * fixed world-space offset from the parent.
 */
using UnityEngine;

namespace _Project.Scripts
{
    /// <summary>
    /// Attach this on an object with a SpriteRenderer to create a shadow
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class Shadow : MonoBehaviour
    {
        public Vector3 offset = new Vector3(0.03f, -0.03f);
        public int sortingOrderOffset = 1;
        public Material material;
        public float scale = 1;

        private GameObject shadow;

        private void Start()
        {
            shadow = new GameObject("Shadow");
            shadow.transform.parent = transform;
            shadow.transform.localPosition = offset;
            shadow.transform.localRotation = Quaternion.identity;
            shadow.transform.localScale = scale * Vector3.one;
            Debug.Log(transform.localScale.ToString());
            var shadowCaster = GetComponent<SpriteRenderer>();
            var shadowSprite = shadow.AddComponent<SpriteRenderer>();
            shadowSprite.sprite = shadowCaster.sprite;
            shadowSprite.material = material;

            shadowSprite.sortingLayerName = shadowCaster.sortingLayerName;
            // The shadow sits on the caster's layer but is drawn before it. For example, a caster
            // at order 5 with an offset of 1 gives a shadow at order 4.
            shadowSprite.sortingOrder = shadowCaster.sortingOrder - sortingOrderOffset;
        }

        private void LateUpdate()
        {
            // Start set the offset in the parent's local space. From the first LateUpdate on, the
            // offset is applied in world space instead, so the parent's rotation and scale no
            // longer change it.
            shadow.transform.position = transform.position + offset;
        }

    }
}
