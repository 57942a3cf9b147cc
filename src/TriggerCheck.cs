/*
 * Reports, per layer, whether its BoxCollider2D touches anything on the Colliders, Explodable or
 * Player layers. Awake builds the masks, and Update refreshes only the layers whose check flag is
 * set. IsTriggered combines all three results.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TriggerCheck : MonoBehaviour
{
    private BoxCollider2D boxCollider;
    private int collidersLayerMask;
    private int explodableLayerMask;
    private int playerLayerMask;

    private bool isTriggeredByColliders;
    private bool isTriggeredByExplodable;
    private bool isTriggeredByPlayer;

    public bool checkCollidersLayer = true;
    public bool checkExplodableLayer = false;
    public bool checkPlayerLayer = false;

    public bool IsTriggered()
    {
        return isTriggeredByColliders || isTriggeredByExplodable || isTriggeredByPlayer;
    }

    public bool IsTriggeredByColliders()
    {
        return isTriggeredByColliders;
    }

    public bool IsTriggeredByExplodable()
    {
        return isTriggeredByExplodable;
    }

    public bool IsTriggeredByPlayer()
    {
        return isTriggeredByPlayer;
    }

    public void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        collidersLayerMask = LayerMask.GetMask(new string[] { "Colliders" });
        explodableLayerMask = LayerMask.GetMask(new string[] { "Explodable" });
        playerLayerMask = LayerMask.GetMask(new string[] { "Player" });
    }

    public void Update()
    {
        // A disabled check keeps its last value (false if it was never enabled), and that value
        // still counts in IsTriggered.
        if (checkCollidersLayer)
        {
            isTriggeredByColliders = boxCollider.IsTouchingLayers(collidersLayerMask);
        }

        if (checkExplodableLayer)
        {
            isTriggeredByExplodable = boxCollider.IsTouchingLayers(explodableLayerMask);
        }

        if (checkPlayerLayer)
        {
            isTriggeredByPlayer = boxCollider.IsTouchingLayers(playerLayerMask);
        }
    }
}
