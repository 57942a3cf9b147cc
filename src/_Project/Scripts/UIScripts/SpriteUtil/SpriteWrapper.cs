/*
 * Sprite entry pairing a sprite with a color, a DustSO color part, shadow options and a size
 * multiplier. Serializable lets Unity store it in inspector fields.
 */
using System;
using _Project.Scripts.ScriptableObjects.Dust;
using UnityEngine;

namespace _Project.Scripts.UIScripts.SpriteUtil
{
    [Serializable]
    public struct SpriteWrapper
    {
        public Sprite sprite;
        public Color color;
        public DustSO.ColorPart colorPart;
        public ShadowOptions shadowOptions;
        public float sizeMultiplier;
    }
}
