/*
 * Provides the steps for swapping one object for another. It hides the sprites of the parent
 * parts, destroys those parts, spawns the child yOffset above this object, and plays bang or
 * transform sounds.
 */
using UnityEngine;

public class LollyTransformation : MonoBehaviour {

    public GameObject[] parentRobotParts;
    public GameObject childRobot;
    public float yOffset;

    public void HideParentRobot()
    {
        foreach (var part in parentRobotParts)
        {
            var spriteRenderer = part.GetComponent<SpriteRenderer>();
            // Parts without a SpriteRenderer are skipped.
            if (spriteRenderer)
            {
                spriteRenderer.enabled = false;
            }
        }
    }

    public void DestroyParentRobot()
    {
        foreach (var part in parentRobotParts)
        {
            Destroy(part);
        }
    }

    public void InstantiateChildRobot()
    {
        // Nothing is spawned when no child prefab is assigned.
        if (childRobot)
        {
            var theChild = Instantiate(childRobot);
            var pos = transform.position;
            theChild.transform.position = new Vector2(pos.x, pos.y + yOffset);
        }
        
    }

    public void PlayBangSound()
    {
        // Random pitch between 0.8 and 1.2.
        var pitch = 0.8f + Random.value * 0.4f;
        SoundManager.PlayOnceWithPitch(Audio.LOLLY_TRANSFORM_BANG, pitch);
    }

    public void PlayTransformSound()
    {
        SoundManager.PlayOnce(Audio.LOLLY_TRANSFORM);
    }
}
