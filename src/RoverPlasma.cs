/*
 * Moves a plasma shot horizontally at up to 15 units per second while it flickers between two
 * sprites. It fades out and slows, then destroys itself, in two cases: the wall check fires or
 * ground is missing for over 0.1 s, or it touches a breakable object not tagged Mob. Leaving the
 * camera view destroys it at once.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class RoverPlasma : MonoBehaviour {

	public Sprite plasmaSprite0;
	public Sprite plasmaSprite1;

	const float maxSpeed = 15;
	TriggerCheck wallCheck;
	TriggerCheck groundCheck;
	float speed = maxSpeed;
	SpriteRenderer spriteRenderer;
	float lastSatisfyTimestamp;
	/// <summary>
	/// Set once the fade starts or a Door is touched, so neither the fade nor a hit starts again.
	/// </summary>
	bool complete = false;

	readonly float jitterDelay = 0.1f;

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		wallCheck = transform.Find (Objects.Rover.Plasma.WallCheck).GetComponent<TriggerCheck> ();
		groundCheck = transform.Find (Objects.Rover.Plasma.GroundCheck).GetComponent<TriggerCheck> ();
		lastSatisfyTimestamp = Time.time;
		StartCoroutine (Appear ()); 
		StartCoroutine (BlinkPlasma ());
	}

	void Update() {
		float x = transform.position.x;
		float y = transform.position.y;
		bool lookingRight = transform.localScale.x > 0;
		transform.position = new Vector2 (x + (lookingRight ? 1 : -1) * speed * Time.deltaTime, y);
		if (wallCheck.IsTriggered () || !groundCheck.IsTriggered ()) {
			// lastSatisfyTimestamp moves forward on every frame where the checks pass, so a gap
			// shorter than 0.1 s, such as a seam in the ground, is ignored.
			if (!complete && Time.time - lastSatisfyTimestamp > jitterDelay) {
				complete = true;
				StartCoroutine (Disppear ());
			}
		} else {
			lastSatisfyTimestamp = Time.time;
		}
		if (!spriteRenderer.isVisible) {
			Destroy (gameObject);
		}
	}

	IEnumerator BlinkPlasma() {
		while (gameObject) { 
			// Picks the first sprite with a 75% chance and re-rolls every 0.015 s.
			spriteRenderer.sprite = Random.value > 0.25f ? plasmaSprite0 : plasmaSprite1;
			yield return new WaitForSeconds (0.015f);
		}
		yield return null;
	}

	IEnumerator Appear() {
		yield return null;
	}

	IEnumerator Disppear() {
		wallCheck.enabled = false;
		groundCheck.enabled = false;
		float alpha = 1;
		while (alpha > 0) { 
			// Alpha drops by 5 per second, so the fade and the slowdown last about 0.2 s.
			alpha -= 5f * Time.deltaTime;
			speed = maxSpeed * alpha;
			spriteRenderer.color = new Color (1, 1, 1, alpha);
			if (speed < 0) {
				speed = 0;
			}
			yield return null;
		}
		Destroy (gameObject);
		yield return null;
	}

	public void OnTriggerEnter2D(Collider2D collision) {
		BreakableEntity entity = collision.gameObject.GetComponent<BreakableEntity> ();
		if (collision.gameObject.tag == "Door") {
			complete = true;
		}
		if (!complete && collision.gameObject.tag != "Mob" && entity) {
			wallCheck.enabled = false;
			groundCheck.enabled = false;
			complete = true;
			entity.Hit (HitSource.HURT);
			StartCoroutine (Disppear ());
		}
	}
}
