/*
 * An asset whose only data is an inspector-filled SpriteWrapper array, created from the
 * ScriptableObjects/SpriteStack menu.
 */
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;

namespace _Project.Scripts.ScriptableObjects
{
    /// <summary>
    /// A stack of sprites.
    /// </summary>
    [CreateAssetMenu(fileName = "New SpriteStack", menuName = "ScriptableObjects/SpriteStack")]
    public class SpriteStackSO : ScriptableObject
    {
        public SpriteWrapper[] sprites;
    }
}
