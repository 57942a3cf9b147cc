/*
 * Holds the front board at zero rotation until the player's collider enters the trigger. It then
 * turns on the board's hinge joint and clears all rigidbody constraints so the board can swing.
 */
using UnityEngine;

public class SurprizeSign : MonoBehaviour
{
    private readonly string frontBoardName = "Board Front";
    private readonly Vector3 axis = new Vector3(0, 0, 1);

    private Rigidbody2D boardRigidbody;
    private HingeJoint2D joint;

    void Start()
    {
        joint = transform.Find(frontBoardName).GetComponent<HingeJoint2D>();
        boardRigidbody = transform.Find(frontBoardName).GetComponent<Rigidbody2D>();
        boardRigidbody.transform.rotation = Quaternion.AngleAxis(0, axis);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == Objects.Player.Collider)
        {
            joint.enabled = true;
            boardRigidbody.constraints = RigidbodyConstraints2D.None;
        }
    }
}
