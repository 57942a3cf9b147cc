/*
 * Animates blinking eyes on a UI Image. Start caches the Image, then a coroutine loops through
 * random open sprites, glances and short closed-eye moments.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BirdEyes : MonoBehaviour {

	public Sprite open1;
	public Sprite open2;
	public Sprite closed;

	Image image;

	void Start () {
		image = GetComponent<Image> ();
		StartCoroutine (BlinkEyes());
	}

	IEnumerator BlinkEyes() {
		while (gameObject) {
			image.sprite = Random.value > 0.5f ? open1 : open2;
			yield return new WaitForSeconds (1f + Random.value);
			// Half the time the eyes glance to a random open sprite for 0.25 s instead of closing.
			if (Random.value > 0.5f) {
				image.sprite = Random.value > 0.5f ? open1 : open2;
				yield return new WaitForSeconds (0.25f);
			} else {
				image.sprite = closed;
			}
			yield return new WaitForSeconds (0.15f + Random.value * 0.25f);
		}
 	}
}
