/*
 * Looks up a character's sprite set in an inspector-filled array that pairs character ids with
 * sprite arrays.
 */
using System.Linq;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;

namespace _Project.Scripts.Player
{
    internal class CharacterManager : MonoBehaviour
    {
        public IdSpriteWrapper<CharacterId>[] characterSprites;

        public SpriteWrapper[] GetSprite(CharacterId id)
        {
            var sprites = characterSprites
                .Where(characterSprite => characterSprite.id == id)
                .Select(characterSprite => characterSprite.sprites)
                .FirstOrDefault();
            // FirstOrDefault yields null when no entry matches, so an unlisted id falls back to
            // the sprites of the first entry.
            return sprites ?? characterSprites[0]?.sprites;
        }
    }
}
