/*
 * In debug builds, appends application and platform details to the attached Text, one per line. In
 * other builds, destroys the GameObject so the text never shows.
 */
using UnityEngine;
using UnityEngine.UI;

// Info: when app is in developing state
[RequireComponent(typeof(Text))]
public class DebugInfoText : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (Debug.isDebugBuild) {
			Text text = GetComponent<Text> ();
			// Appending with += keeps any text already set on the component in front of these
			// lines.
			text.text += "Version: " + Application.version + "\n";
			text.text += "ID: " + Application.identifier + "\n";
			text.text += "Company name: " + Application.companyName + "\n";
			text.text += "Product name: " + Application.productName + "\n";
			text.text += "Unity version: " + Application.unityVersion + "\n";
			text.text += "System language: " + Application.systemLanguage + "\n";
			text.text += "Platform: " + Application.platform + "\n";
			text.text += "Is mobile: " + Application.isMobilePlatform + "\n";
		} else {
			Destroy (gameObject);
		}
	}
}
