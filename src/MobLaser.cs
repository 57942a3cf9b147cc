/*
 * Moves a laser horizontally at 20 units per second, in the direction of its x scale, and destroys
 * it once its sprite is no longer visible. On a collision it hits a BreakableEntity or, failing
 * that, a Player. It then spawns the laserBang prefab at the contact point on its leading edge and
 * destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BoxCollider2D))]
public class MobLaser : MonoBehaviour {

	public GameObject laserBang;

	readonly float speed = 20;
	const int maxContactPoints = 7;

	private SpriteRenderer spriteRenderer;
	private BoxCollider2D boxCollider;
	private float direction;
	private int collidersLayer;
	/// <summary>
	/// A reused buffer holds up to 7 contact points, so no array is allocated per collision; any
	/// further contacts are dropped.
	/// </summary>
	private readonly ContactPoint2D[] contactPoints = new ContactPoint2D[maxContactPoints];

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		boxCollider = GetComponent<BoxCollider2D> ();
		// A positive x scale moves right (1); a zero or negative one moves left (-1).
		direction = transform.localScale.x > 0 ? 1 : -1;
		collidersLayer = LayerMask.GetMask ("Colliders");
	}

	void Update () {
		// isVisible stays true while any camera renders the sprite, so leaving every view removes
		// the laser.
		if (spriteRenderer.isVisible) {
			float x = transform.position.x;
			float y = transform.position.y;
			transform.position = new Vector2 (x + direction * speed * Time.deltaTime, y);	
		} else {
			Destroy (gameObject);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		Player player = collision.gameObject.GetComponent<Player> ();
		BreakableEntity entity = collision.gameObject.GetComponent<BreakableEntity> ();
		int count = collision.GetContacts (contactPoints);
		// A BreakableEntity takes precedence, so an object with both components only receives
		// HitSource.HURT.
		if (entity) {
			entity.Hit (HitSource.HURT);
		} else if (player) {
			player.Hit (HitSource.TURRET);
		}
		// With no contact points, the bang appears at the laser's own position.
		if (count == 0) {
			ShowBangAndDestroy(transform.position.x, transform.position.y);
		} else if (IsLookingLeft()) {
			ContactPoint2D point = GetPointWithMaxX (contactPoints, count);
			float x = point.point.x;
			float y = point.point.y;
			ShowBangAndDestroy (x, y);
		} else {
			ContactPoint2D point = GetPointWithMinX (contactPoints, count);
			float x = point.point.x;
			float y = point.point.y;
			ShowBangAndDestroy (x, y);
		}
	}

	void ShowBangAndDestroy(float x, float y) {
		Instantiate (laserBang, new Vector2 (x, y), Quaternion.identity);
		Destroy (gameObject);
	}

	private bool IsLookingLeft() {
		return transform.localScale.x < 0;
	}

	private ContactPoint2D GetPointWithMinX(ContactPoint2D[] points, int length) {
		ContactPoint2D minPoint = points [0];
		float minX = minPoint.point.x;
		for (int i = 0; i < length; i++) {
			float x = points [i].point.x;
			if (x < minX) {
				minX = x;
				minPoint = points [i];
			}
		}
		return minPoint;
	}

	private ContactPoint2D GetPointWithMaxX(ContactPoint2D[] points, int length) {
		ContactPoint2D maxPoint = points [0];
		float maxX = maxPoint.point.x;
		for (int i = 0; i < length; i++) {
			float x = points [i].point.x;
			if (x > maxX) {
				maxX = x;
				maxPoint = points [i];
			}
		}
		return maxPoint;
	}
}
