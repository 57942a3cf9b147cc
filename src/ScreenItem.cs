/*
 * Describes a scene. path gets the Scenes/ prefix and name is the text after the last slash; for
 * example, "A/B" gives path "Scenes/A/B" and name "B".
 */
using UnityEngine;

public class ScreenItem {

	public readonly string path;
	public readonly string name;

	private readonly string PathPrefix = "Scenes/";

	public ScreenItem(string path) {
		this.path = PathPrefix + path;
		this.name = GetName (path);
	}

	private string GetName(string path) {
		if (path.Contains ("/")) {
			string[] items = path.Split (new char[]{ '/' });
			return items [items.Length - 1];
		} else {
			return path.Trim ();
		}
	}
}
