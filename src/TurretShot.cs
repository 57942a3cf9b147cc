/*
 * Runs a turret. An AI coroutine checks once a second; while the turret is visible and its random
 * 2 to 3 s period has passed, it plays the shot sound and waits SoundManager.AudioDelay. It then
 * spawns a laser at the pump and animates the pump recoiling and returning. Update records one
 * killed enemy the first time the BreakableEntity's health reaches zero.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BreakableEntity))]
public class TurretShot : MonoBehaviour {

	public GameObject laser;

	readonly string pumpName = "Pump";
	readonly float pumpDeltaX = 0.3f;
	readonly float pumpBackSpeed = 7;
	readonly float pumpForwardSpeed = 1;

	private SpriteRenderer spriteRenderer;
	private BreakableEntity entity;
	private GameObject pump;
	private float initPumpX;
	private float lastShotTime;
	private float firePeriod;

	/// <summary>
	/// Cleared once the kill is counted, so each turret adds to the statistic only once.
	/// </summary>
	private bool trackHealth = true;

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		entity = GetComponent<BreakableEntity> ();
		pump = transform.Find (pumpName).gameObject;
		initPumpX = pump.transform.position.x;
		StartCoroutine (AI());
	}

	void Update() {
		if ((trackHealth) && (entity.health <= 0)) {
			trackHealth = false;
			Statistics.AddKilledEnemy ();
		}
	}

	IEnumerator AI() {
		while (gameObject) { 
			// lastShotTime and firePeriod start at 0, so the first visible check fires at once.
			// Because checks come once a second, real gaps round up; for example, a 2.4 s period
			// waits about 3 s.
			if (spriteRenderer.isVisible && Time.time - lastShotTime > firePeriod) {
				firePeriod = 2 + Random.value;
				lastShotTime = Time.time;
				StartCoroutine (PerfomShoot ());
			}
			yield return new WaitForSeconds (1f);
		}
		yield return null;
	}

	IEnumerator PerfomShoot() {
		SoundManager.PlayOnce (Audio.TURRET_LASER_SHOOT);
		yield return new WaitForSeconds (SoundManager.AudioDelay);
		Shoot ();
		StartCoroutine (IsLookingLeft () ? PushPumpForLeftDirection() : PushPumpForRightDirection());
	}

	private void Shoot() {
		GameObject createdLaser = Instantiate (laser, pump.transform.position, Quaternion.identity);
		// The laser's x scale is -1 when IsLookingLeft is true, and MobLaser reads that scale as
		// its travel direction.
		createdLaser.transform.localScale = new Vector2(IsLookingLeft() ? -1 : 1, 1);
	}

	/// <summary>
	/// Moves the pump right at 7 units per second until it passes 0.3 beyond its start, then left
	/// at 1 unit per second, and finally snaps it to the start x.
	/// </summary>
	IEnumerator PushPumpForLeftDirection() {
		bool back = true;
		while (true) {
			if (back) {
				float x = pump.transform.position.x;
				float y = pump.transform.position.y;
				float newX = x + pumpBackSpeed * Time.deltaTime;
				pump.transform.position = new Vector2 (newX, y);
				if (newX > initPumpX + pumpDeltaX) {
					back = false;
				}
			} else {
				float x = pump.transform.position.x;
				float y = pump.transform.position.y;
				float newX = x - pumpForwardSpeed * Time.deltaTime;
				pump.transform.position = new Vector2 (newX, y);
				if (newX < initPumpX) {
					pump.transform.position = new Vector2 (initPumpX, y);
					break;
				}
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Mirrors the left version: back toward smaller x first, then forward, then snapped to the
	/// start x.
	/// </summary>
	IEnumerator PushPumpForRightDirection() {
		bool back = true;
		while (true) {
			if (back) {
				float x = pump.transform.position.x;
				float y = pump.transform.position.y;
				float newX = x - pumpBackSpeed * Time.deltaTime;
				pump.transform.position = new Vector2 (newX, y);
				if (newX < initPumpX - pumpDeltaX) {
					back = false;
				}
			} else {
				float x = pump.transform.position.x;
				float y = pump.transform.position.y;
				float newX = x + pumpForwardSpeed * Time.deltaTime;
				pump.transform.position = new Vector2 (newX, y);
				if (newX > initPumpX) {
					pump.transform.position = new Vector2 (initPumpX, y);
					break;
				}
			}
			yield return null;
		}
		yield return null;
	}

	private bool IsLookingLeft() {
		return transform.localScale.x > 0;
	}
}
