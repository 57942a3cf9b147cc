/*
 * Gives a HURT hit to any BreakableEntity whose object enters this trigger and ignores everything
 * else.
 */
using UnityEngine;

public class Hurt : MonoBehaviour
{
    public void OnTriggerEnter2D(Collider2D collision)
    {
        BreakableEntity entity = collision.gameObject.GetComponent<BreakableEntity>();
        if (entity)
        {
            entity.Hit(HitSource.HURT);    
        }
    }
}
