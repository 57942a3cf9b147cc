/// <summary>
/// Holds two product identifiers as public static, non-readonly strings.
/// </summary>
public class Products {

    public static string WorldRoofsAndWalls = "world_roofs_and_walls";
    public static string RemoveAds = "remove_ads";
}
