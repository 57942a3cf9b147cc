/*
 * Starts the linked ray's shot, then deactivates this game object.
 */
using UnityEngine;

public class LaserPrepare : MonoBehaviour
{
    public LaserRay ray;

    public void OnComplete()
    {
        ray.Shoot();
        gameObject.SetActive(false);
    }
};
