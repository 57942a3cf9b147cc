/*
 * Lists the static specs that Game turns into worlds: two worlds with 5 and 4 levels, the second
 * marked as paid. Each directory also starts the save key of its levels.
 */
using UnityEngine;

public static class WorldsCollection {

	public class WorldSpec {
		public readonly string name;
		public readonly string directory;
		public readonly string imagePath;
		public readonly bool pay;
		public readonly int levelsCount;
		public WorldSpec(string name, string directory, string imagePath, bool pay, int levelsCount) {
			this.name = name;
			this.directory = directory;
			// Adds the Sprites/ prefix, so imagePath becomes, for example,
			// Sprites/ui_world_forest_image.
			this.imagePath = "Sprites/" + imagePath;
			this.pay = pay;
			this.levelsCount = levelsCount;
		}
	}

	public static readonly WorldSpec[] Worlds = new WorldSpec[2] {
		new WorldSpec ("FOREST ESCAPE", "forest", "ui_world_forest_image", false, 5),
		new WorldSpec ("ROOFS AND WALLS", "city", "ui_world_city_image", true, 4)
	};
}
