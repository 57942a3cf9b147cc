/*
 * Scrolls a texture by shifting the offset of a private material copy on each physics step; the
 * copy is assigned to any component that has a material property.
 */
using System.Reflection;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts
{
    public class MaterialScroller : MonoBehaviour
    {
        public Component componentWithMaterial;
        public Material material;
        public float deltaX;
        public float deltaY;
        
        RawImage rawImage;

        bool isUI;

        void Start()
        {
            // Copying keeps the shared material asset from being changed, and the copy's offset
            // starts at zero.
            material = new Material(material)
            {
                mainTextureOffset = Vector2.zero
            };

            // Reflection lets any component type that exposes a public material property receive
            // the copy.
            var materialProperty = componentWithMaterial.GetType().GetProperty("material");
            if (materialProperty != null)
            {
                materialProperty.SetValue(componentWithMaterial, material);
            }
            else
            {
                Log.Error("Property 'material' not found on component " + componentWithMaterial.GetType());
            }

            rawImage = GetComponent<RawImage>();

            if (rawImage != null)
            {
                isUI = true;
            }
        }

        void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so with deltaX 0.5 and a 0.02
            // s step the offset grows by 0.01 per step, or 0.5 per second.
            material.mainTextureOffset += new Vector2(deltaX, deltaY) * Time.deltaTime;

            if (isUI)
            {
                // A RawImage on this object also gets the offset as its uvRect, with the size kept
                // at 1 by 1.
                rawImage.uvRect = new Rect(material.mainTextureOffset.x, material.mainTextureOffset.y, 1, 1);
            }
        }
    }
}
