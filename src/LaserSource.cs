/*
 * Fires beams for the parent Player: GenerateBeam triggers the flash animation, spawns the laser
 * prefab at this object's position and rotation, and hands the beam the player's velocity and
 * facing.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Animator))]
public class LaserSource : MonoBehaviour
{
    public GameObject laser;
    
    private Player player;
    private Rigidbody2D playerRigidbody;
    private SpriteRenderer sprite;
    private Animator bangAnimator;

    void Start()
    {
        // A Player must exist on this object or a parent; its Rigidbody2D supplies the velocity.
        player = GetComponentInParent<Player>();
        playerRigidbody = player.GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
        bangAnimator = GetComponent<Animator>();
    }

    public void GenerateBeam()
    {
        bangAnimator.SetTrigger(Objects.Laser.Animation.BangAnimationTrigger);
        LaserBeam beam = Instantiate(laser, transform.position, transform.rotation).GetComponent<LaserBeam>();
        beam.SetInitialVelocity(playerRigidbody.velocity, player.IsLookingLeft());
    }

    void Update()
    {
    }
}
