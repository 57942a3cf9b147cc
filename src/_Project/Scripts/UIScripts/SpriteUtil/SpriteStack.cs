/*
 * Builds a layered picture from UI Image children, one per SpriteWrapper in sprites, each with its
 * own sprite, colour, scale and optional shadow. The UpdateColors overloads recolour the wrappers,
 * and ShowStack then rebuilds. It destroys every child not tagged SpriteStackPersistent and
 * creates fresh Images, appended after the kept children or pushed to the front when prepend is
 * set. ApplySpriteStackSO pulls a ScriptableObject's sprite list in from the editor context menu.
 */
using System;
using System.Linq;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Dust;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.SpriteUtil
{
    /// <summary>
    /// Serializable pairing of an enum value with a list of sprite wrappers.
    /// </summary>
    [Serializable]
    public class IdSpriteWrapper<T> where T : Enum
    {
        public T id;
        public SpriteWrapper[] sprites;
    }

    public class SpriteStack : MonoBehaviour
    {
        public int size;
        public bool prepend;

        public SpriteWrapper[] sprites;

        public SpriteStackSO spriteStackSo;

        public void UpdateColors(DustSO dustSO)
        {
            // When sprites is null, the comparison against the lifted null Length is false, so the
            // loop is skipped and ShowStack only clears the children.
            for (var i = 0;
                 i < sprites?.Length;
                 i++)
            {
                // Parts marked None keep whatever colour they already have.
                if (sprites[i].colorPart != DustSO.ColorPart.None)
                {
                    sprites[i].color = dustSO.GetColor(sprites[i].colorPart);
                }
            }

            ShowStack();
        }

        public void UpdateColors(params Color[] colors)
        {
            for (var i = 0;
                 i < sprites?.Length;
                 i++)
            {
                // colors needs at least one entry per sprite; extra entries are ignored, and too
                // few throw.
                sprites[i].color = colors[i];
            }

            ShowStack();
        }

        public void UpdateColors(Color color)
        {
            for (var i = 0;
                 i < sprites?.Length;
                 i++)
            {
                sprites[i].color = color;
            }

            ShowStack();
        }

        public void ShowStack(SpriteWrapper[] sprites = null)
        {
            // Passing null keeps the current array, so a bare ShowStack() just redraws.
            this.sprites = sprites ?? this.sprites;
            ClearStack();
            CreateStack();
        }

        private void ClearStack()
        {
            //destroy all children except the ones with tag "SpriteStackPersistent"
            // A copy of the children, so DestroyImmediate does not shift the ones still to visit.
            foreach (Transform child in transform.Cast<Transform>().ToList())
            {
                if (child.CompareTag("SpriteStackPersistent"))
                {
                    continue;
                }

                // Application.isEditor is also true in play mode inside the editor. Outside the
                // editor, Destroy waits until the end of the frame, so old children still exist
                // while CreateStack adds new ones.
                if (Application.isEditor)
                {
                    DestroyImmediate(child.gameObject);
                }
                else
                {
                    Destroy(child.gameObject);
                }
            }
        }

        [ContextMenu("Apply SpriteStackSO to the sprites variable")]
        public void ApplySpriteStackSO()
        {
            // Assigns the array reference, so colour writes through sprites also show up in the
            // ScriptableObject's data.
            sprites = spriteStackSo.sprites;
        }

        private void CreateStack()
        {
            if (sprites == null)
            {
                return;
            }

            foreach (var sprite in sprites)
            {
                var image = new GameObject("Image", typeof(Image));
                image.transform.SetParent(transform);

                if (prepend)
                {
                    // With prepend, each new Image becomes the first child, so the last wrapper
                    // ends up first and earlier wrappers draw above it. Without prepend, array
                    // order is kept and later wrappers draw on top.
                    image.transform.SetAsFirstSibling();
                }
                else
                {
                    image.transform.SetAsLastSibling();
                }

                image.transform.localScale = Vector3.one;

                var rectTransform = image.GetComponent<RectTransform>();
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;

                // A size of 0 stretches the Image over its parent; otherwise it becomes a
                // size-by-size square at the default centred anchors.
                if (size == 0)
                {
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;
                }
                else
                {
                    rectTransform.sizeDelta = new Vector2(size, size);
                }

                var imageComponent = image.GetComponent<Image>();
                imageComponent.preserveAspect = true;
                imageComponent.sprite = sprite.sprite;

                // default is transparent black and counts as unset, so the Image keeps its white
                // tint.
                if (sprite.color != default)
                {
                    imageComponent.color = sprite.color;
                }

                // A multiplier of 0 counts as unset and leaves the scale at 1.
                if (sprite.sizeMultiplier != 0)
                {
                    rectTransform.localScale =
                        new Vector3(sprite.sizeMultiplier, sprite.sizeMultiplier, 1);
                }

                if (sprite.shadowOptions is { effectDistance: var effectDistance } &&
                    effectDistance != Vector2.zero)
                {
                    var shadow = image.AddComponent<UnityEngine.UI.Shadow>();
                    shadow.effectColor = sprite.shadowOptions.effectColor;
                    shadow.effectDistance = sprite.shadowOptions.effectDistance;
                }
            }
        }
    }

    [Serializable]
    public class ShadowOptions
    {
        public Vector2 effectDistance;
        public Color effectColor = new(0f, 0f, 0f, 0.5f);
    }
}
