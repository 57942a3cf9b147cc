/*
 * In debug builds, wires the Button to wipe all PlayerPrefs; in other builds, removes the whole
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugClearPrefsButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (Debug.isDebugBuild) {
			GetComponent<Button> ().onClick.AddListener (() => {
				PlayerPrefs.DeleteAll ();
			});
		} else {
			Destroy (gameObject);
		}
	}
}
