/*
 * Exposes a public method that destroys its own GameObject while it still exists.
 */
using UnityEngine;

public class SelfDestroyable : MonoBehaviour {

	public void DestroySelf() {
		if (gameObject) {
			Destroy (this.gameObject);
		}
	}
}
